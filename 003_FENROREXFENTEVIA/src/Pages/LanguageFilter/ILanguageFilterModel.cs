using System.Collections.ObjectModel;
using System.Windows.Input;
using FENROREX.Toolkit.Wpf.Localization;

namespace FENROREX.FENTEVIA.Pages.LanguageFilter
{
    /// <summary>
    /// Model for changing language in the app.
    /// </summary>
    public interface ILanguageFilterModel
    {
        /// <summary>
        /// List of supported languages.
        /// </summary>
        ObservableCollection<ILanguageData> LanguageList { get; }
        
        /// <summary>
        /// Current language of the app.
        /// </summary>
        ILanguageData CurrentLanguage { get; }
        
        /// <summary>
        /// Select language command.
        /// </summary>
        ICommand SelectLanguage { get; }

        /// <summary>
        /// Select language by locale identifier.
        /// </summary>
        /// <param name="lcid">Locale identifier.</param>
        void SelectLanguageByLcid(int lcid);
    }
}
