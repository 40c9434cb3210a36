using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using FENROREX.FENTEVIA.Model.CacheModel;
using FENROREX.Toolkit.Wpf.Localization;
using Reactive.Bindings;

namespace FENROREX.FENTEVIA.Model.Languages
{
    /// <summary>
    /// The content languages of the catalogue; the current one is kept across a reload while the
    /// catalogue still has it.
    /// </summary>
    public class ContentLanguageProvider : IContentLanguageProvider
    {
        private readonly ReactivePropertySlim<IEnumerable<ILanguageData>> _languages = new ReactivePropertySlim<IEnumerable<ILanguageData>>(new ILanguageData[0]);
        private readonly ReactivePropertySlim<ILanguageData> _current = new ReactivePropertySlim<ILanguageData>();
        private ILanguageData _default;

        public ContentLanguageProvider(CatalogueStore store)
        {
            store.Catalogue.Subscribe(catalogue =>
            {
                var languages = catalogue.Languages;
                _default = languages.FirstOrDefault(l => l.IsDefault) ?? languages.FirstOrDefault();
                _languages.Value = languages;
                SetCurrentContentLanguage(_current.Value?.Lcid ?? -1);
            });
        }

        public IReadOnlyReactiveProperty<IEnumerable<ILanguageData>> ContentLanguages => _languages;

        public IReadOnlyReactiveProperty<ILanguageData> CurrentContentLanguage => _current;

        public ILanguageData GetDefaultLanguage() => _default;

        public void SetCurrentContentLanguage(int lcid)
        {
            _current.Value = _languages.Value.FirstOrDefault(l => l.Lcid == lcid) ?? _default;
        }
    }
}
