/*
 * A view model for a language filter page. It holds the content languages offered for selection
 * and the currently chosen one, and raises change notifications for binding. The constructor first
 * resolves the initial language from the provider's current list. It then subscribes to the
 * provider's ContentLanguages stream, which replays the current value first, so the list is built
 * at once and rebuilt on every later publication. Each rebuild may prepend the shared Multi entry
 * and matches the selection to the new list by LCID. Dispose ends that subscription.
 */
namespace FENROREX.FENTEVIA.Pages.LanguageFilter
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Reactive.Linq;
    using System.Runtime.CompilerServices;
    using System.Windows.Input;
    using FENROREX.FENTEVIA.Model.Domain.Interfaces;
    using FENROREX.FENTEVIA.Model.Languages;
    using FENROREX.FENTEVIA.Model.View;
    using FENROREX.Toolkit;
    using FENROREX.Toolkit.Wpf.Localization;
    using Reactive.Bindings;

    internal class LangFilterView : INotifyPropertyChanged, IDisposable, ILanguageFilterModel, IViewModelParameter<ILanguageFilterModel>
    {
        /// <summary>
        /// One shared instance is used both as a list entry and as the selection, and its LCID of
        /// -1 is the value SetLanguage treats as choosing it.
        /// </summary>
        private static readonly ILanguageData MultiLanguage = new Multi();
        private readonly IContentLanguageProvider _languageProvider;
        private readonly IDisposable _disposable;

        private ObservableCollection<ILanguageData> _languages = new ObservableCollection<ILanguageData>();
        private ILanguageData _currentLanguage;

        public LangFilterView(IContentLanguageProvider languageProvider, ICommand selectLangCommand, int initialLcid)
        {
            this._languageProvider = languageProvider;
            this.SelectLanguage = selectLangCommand;

            this.SetLanguage(initialLcid);

            // StartWith feeds the current value through UpdateLanguageList before any later
            // change, so the list is filled immediately rather than staying empty until the
            // provider publishes.
            this._disposable = this._languageProvider.ContentLanguages.StartWith(this._languageProvider.ContentLanguages.Value).Subscribe(this.UpdateLanguageList);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<ILanguageData> LanguageList
        {
            get => this._languages;

            set
            {
                // This is a reference check, so assigning a new collection always notifies, even
                // when its contents are identical.
                if (ReferenceEquals(this._languages, value))
                {
                    return;
                }

                this._languages = value;
                this.OnPropertyChanged();
            }
        }

        public ILanguageData CurrentLanguage
        {
            get => this._currentLanguage;

            set
            {
                // The check uses the old value's Equals, so when nothing is selected yet, every
                // assignment, null included, goes through. CurrentLanguageData is notified too
                // because it mirrors the same field.
                if (this._currentLanguage?.Equals(value) == true)
                {
                    return;
                }

                this._currentLanguage = value;
                this.OnPropertyChanged();
                this.OnPropertyChanged(nameof(this.CurrentLanguageData));
            }
        }

        public ILanguageData CurrentLanguageData => this._currentLanguage;

        public ICommand SelectLanguage { get; }

        public void SelectLanguageByLcid(int lcid)
        {
            this.SetLanguage(lcid);
        }

        public void SetLanguage(int lcid)
        {
            ILanguageData lang;
            // Any LCID other than -1 is looked up in the provider's list. If it is not found, or
            // the list is null, the provider's default language is used instead; for example, an
            // LCID absent from the list selects the default.
            if (lcid != -1)
            {
                lang = this._languageProvider.ContentLanguages?.Value.FirstOrDefault(l => l.Lcid == lcid)
                       ?? this._languageProvider.GetDefaultLanguage();
            }
            else
            {
                lang = MultiLanguage;
            }

            this.CurrentLanguage = lang;
        }

        private void UpdateLanguageList(IEnumerable<ILanguageData> langCollection)
        {
            var langs = langCollection as IList<ILanguageData> ?? langCollection.ToList();
            var newList = new ObservableCollection<ILanguageData>();

            // Multi is offered only when there is a real choice to make or nothing at all. For
            // example, three languages give four entries, one language gives just that one, and an
            // empty list gives only Multi.
            if (langs.Count > 1 || langs.Count == 0)
            {
                newList.Add(MultiLanguage);
            }

            newList.AddRange(langs);
            this.LanguageList = newList;
            // The selection is kept by matching LCIDs against the rebuilt list, and a -1 selection
            // still matches whenever Multi was re-added. When nothing matches, the provider's
            // default is selected.
            this.CurrentLanguage = this.LanguageList.FirstOrDefault(lang => this.CurrentLanguage.Lcid == lang.Lcid) ?? this._languageProvider.GetDefaultLanguage();
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public string ViewUriKey => "FENTEVIA.Keys.LanguageFilterPage";

        public ILanguageFilterModel Parameter => this;

        public void Dispose()
        {
            this._disposable.Dispose();
        }

        /// <summary>
        /// Equality compares values, so any Multi instance counts as equal to the shared one when
        /// compared through IEquatable or Equals.
        /// </summary>
        private class Multi : ILanguageData, IEquatable<Multi>
        {
            public int Lcid => -1;

            public string Name => "Multi";

            public string ShortName => "Mul";

            public bool IsRightToLeftOriented => false;

            public override bool Equals(object obj)
            {
                return this.Equals(obj as Multi);
            }

            public bool Equals(Multi other)
            {
                return other != null &&
                       this.Lcid == other.Lcid &&
                       this.Name == other.Name &&
                       this.ShortName == other.ShortName &&
                       this.IsRightToLeftOriented == other.IsRightToLeftOriented;
            }

            public override int GetHashCode()
            {
                var hashCode = 1733602750;
                hashCode = (hashCode * -1521134295) + this.Lcid.GetHashCode();
                hashCode = (hashCode * -1521134295) + EqualityComparer<string>.Default.GetHashCode(this.Name);
                hashCode = (hashCode * -1521134295) + EqualityComparer<string>.Default.GetHashCode(this.ShortName);
                hashCode = (hashCode * -1521134295) + this.IsRightToLeftOriented.GetHashCode();
                return hashCode;
            }
        }
    }
}
