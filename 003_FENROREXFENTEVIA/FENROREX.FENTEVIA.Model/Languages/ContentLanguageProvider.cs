/*
 * Derives both properties from the store's catalogue stream. Each reload therefore replaces the
 * language list and resets the current language to that catalogue's default, dropping any earlier
 * value. GetDefaultLanguage simply returns the current value.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using FENROREX.FENTEVIA.Model.CacheModel;
using FENROREX.Toolkit.Wpf.Localization;
using Reactive.Bindings;

namespace FENROREX.FENTEVIA.Model.Languages
{
    /// <summary>
    /// The content languages of the catalogue; the current one is the catalogue's default, again
    /// after every reload.
    /// </summary>
    public class ContentLanguageProvider : IContentLanguageProvider
    {
        public ContentLanguageProvider(CatalogueStore store)
        {
            ContentLanguages = store.Catalogue
                .Select(catalogue => (IEnumerable<ILanguageData>)catalogue.Languages)
                .ToReadOnlyReactivePropertySlim();
            // Example: languages [en, de marked default] give de; [en, de] with neither marked
            // give en; an empty list gives null.
            CurrentContentLanguage = store.Catalogue
                .Select(catalogue => (ILanguageData)(catalogue.Languages.FirstOrDefault(l => l.IsDefault) ?? catalogue.Languages.FirstOrDefault()))
                .ToReadOnlyReactivePropertySlim();
        }

        public IReadOnlyReactiveProperty<IEnumerable<ILanguageData>> ContentLanguages { get; }

        public IReadOnlyReactiveProperty<ILanguageData> CurrentContentLanguage { get; }

        public ILanguageData GetDefaultLanguage() => CurrentContentLanguage.Value;
    }
}
