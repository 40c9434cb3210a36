// Stand-in for the maker's toolkit (FENROREX.Toolkit.Wpf): localization over the program's UI strings file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using Reactive.Bindings;

namespace FENROREX.Toolkit.Wpf.Localization
{
    /// <summary>
    /// Reads <see cref="FileName"/> from the program folder:
    /// <c>&lt;UiStrings&gt;&lt;Language Lcid="1033" Name="English" ShortName="EN" RightToLeft="false"&gt;&lt;String Id="9750"&gt;Part 1&lt;/String&gt;...</c>.
    /// The UI language is fixed at start: the one matching the UI culture, else the first in the file.
    /// A registered element gets the strings as resources (<c>{DynamicResource string-id}</c>).
    /// </summary>
    public class LocalizationContext : ILocalizationContext
    {
        private const string FileName = "UiStrings.xml";

        private readonly Dictionary<string, string> _strings;
        private readonly ResourceDictionary _resources = new ResourceDictionary();
        private readonly ReactivePropertySlim<ILanguageData> _currentLanguage;

        public LocalizationContext()
        {
            var languages = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FileName))
                .Root.Elements("Language").ToList();
            var language = languages.FirstOrDefault(l => (int)l.Attribute("Lcid") == CultureInfo.CurrentUICulture.LCID)
                ?? languages.First();

            _strings = language.Elements("String").ToDictionary(s => (string)s.Attribute("Id"), s => s.Value);
            foreach (var pair in _strings)
            {
                _resources[pair.Key] = pair.Value;
            }

            _currentLanguage = new ReactivePropertySlim<ILanguageData>(new LanguageData
            {
                Lcid = (int)language.Attribute("Lcid"),
                Name = (string)language.Attribute("Name"),
                ShortName = (string)language.Attribute("ShortName"),
                IsRightToLeftOriented = (bool?)language.Attribute("RightToLeft") ?? false
            });
        }

        public IReadOnlyReactiveProperty<ILanguageData> CurrentLanguage => _currentLanguage;

        public string GetLocalizedString(string key) => _strings.TryGetValue(key, out var text) ? text : string.Empty;

        /// <summary>Gives the element the strings as resources.</summary>
        public void Register(FrameworkElement element)
        {
            if (!element.Resources.MergedDictionaries.Contains(_resources))
            {
                element.Resources.MergedDictionaries.Add(_resources);
            }
        }

        public void Unregister(FrameworkElement element)
        {
            element.Resources.MergedDictionaries.Remove(_resources);
        }

        /// <summary>Fills the object's strings by their ids and tells it the language.</summary>
        public void Register(ILocalizedObject localizedObject)
        {
            foreach (var localizedString in localizedObject as IEnumerable<ILocalizedString> ?? Enumerable.Empty<ILocalizedString>())
            {
                if (_strings.TryGetValue(localizedString.StringId.ToString(CultureInfo.InvariantCulture), out var text))
                {
                    localizedString.Value = text;
                }
            }

            localizedObject.OnLocalizationUpdated(_currentLanguage.Value.Lcid);
        }

        private class LanguageData : ILanguageData
        {
            public int Lcid { get; set; }

            public string Name { get; set; }

            public string ShortName { get; set; }

            public bool IsRightToLeftOriented { get; set; }
        }
    }
}
