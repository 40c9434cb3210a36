using System.Collections.Generic;
using FENROREX.Toolkit.Wpf.Localization;
using Reactive.Bindings;

namespace FENROREX.FENTEVIA.Model.Languages
{
    /// <summary>
    /// The languages the catalogue's texts come in, and the one the defect tiles are shown in.
    /// </summary>
    public interface IContentLanguageProvider
    {
        IReadOnlyReactiveProperty<IEnumerable<ILanguageData>> ContentLanguages { get; }

        /// <summary>The default language, again after every reload.</summary>
        IReadOnlyReactiveProperty<ILanguageData> CurrentContentLanguage { get; }

        /// <summary>The catalogue's default language, or its first; null while it has none.</summary>
        ILanguageData GetDefaultLanguage();
    }
}
