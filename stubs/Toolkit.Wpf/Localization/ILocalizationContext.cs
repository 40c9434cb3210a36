// Stand-in for the maker's toolkit (FENROREX.Toolkit.Wpf): localization of the program's UI strings.
using System.Windows;
using Reactive.Bindings;

namespace FENROREX.Toolkit.Wpf.Localization
{
    /// <summary>The UI strings of the current language, for code and for registered elements.</summary>
    public interface ILocalizationContext
    {
        IReadOnlyReactiveProperty<ILanguageData> CurrentLanguage { get; }

        /// <summary>The text of the string id in the current language; blank when there is none.</summary>
        string GetLocalizedString(string key);

        void Register(FrameworkElement element);

        void Unregister(FrameworkElement element);

        void Register(ILocalizedObject localizedObject);
    }

    /// <summary>An object that receives the current language's strings.</summary>
    public interface ILocalizedObject
    {
        int Lcid { get; }

        void OnLocalizationUpdated(int lcid);
    }

    /// <summary>A string that a localized object shows, looked up by its numeric id.</summary>
    public interface ILocalizedString
    {
        int StringId { get; }

        string Value { get; set; }
    }
}
