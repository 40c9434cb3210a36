/*
 * Supplies search engine view models under the fixed key "search_engine". The constructor captures
 * its seven dependencies in a delegate, and each GetViewModel call invokes that delegate to build
 * a new SearchEngineViewModel, so instances are never shared between calls.
 */
using FENROREX.FENTEVIA.Model.DefectDataLayer;
using FENROREX.FENTEVIA.Model.DefectDataLayer.Defects;
using FENROREX.FENTEVIA.Model.Domain.ContentAvailability;
using FENROREX.FENTEVIA.Model.Job;
using FENROREX.FENTEVIA.Model.Languages;
using FENROREX.FENTEVIA.Model.SearchEngine;
using FENROREX.Toolkit.Wpf;
using FENROREX.Toolkit.Wpf.Localization;
using FENROREX.Toolkit.Wpf.Toolkit;
using System;

namespace FENROREX.FENTEVIA.Pages.SearchEngine
{
    public class SearchEngineModelFactory : IViewModelFactory
    {
        /// <summary>
        /// A closure over the constructor arguments, which keeps those dependencies alive as long
        /// as the factory.
        /// </summary>
        private readonly Func<IViewModel> _ctor;

        public SearchEngineModelFactory(IContentLanguageProvider languageProvider, ILocalizationContext locContext, IDefectIconProvider iconProvider, ISearchEngineModel searchEngine, IJobContext jobContext, IDefectRatingProvider ratingProvider, IFeatureAvailabilityProvider featureProvider) => this._ctor = () => new SearchEngineViewModel(languageProvider, locContext, iconProvider, searchEngine, jobContext, ratingProvider, featureProvider);

        public string Key => "search_engine";

        public IViewModel GetViewModel() => this._ctor();
    }
}
