using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using FENROREX.FENTEVIA.Domain.UiNavigation;
using FENROREX.FENTEVIA.Model.DefectDataLayer;
using FENROREX.FENTEVIA.Model.DefectDataLayer.Defects;
using FENROREX.FENTEVIA.Model.Domain.ContentAvailability;
using FENROREX.FENTEVIA.Model.Job;
using FENROREX.FENTEVIA.Model.Languages;
using FENROREX.FENTEVIA.Model.SearchEngine;
using FENROREX.FENTEVIA.Pages.DefectIconsSlider;
using FENROREX.FENTEVIA.Pages.LanguageFilter;
using FENROREX.Toolkit.Wpf;
using FENROREX.Toolkit.Wpf.Localization;
using Reactive.Bindings;

namespace FENROREX.FENTEVIA.Pages.SearchEngine
{
    /// <summary>
    /// The search page: the defects that match the query, the selected parts and the content
    /// language, one row per defect and language, best match first. A selected row offers its
    /// defect's icon and opens its defect page.
    /// </summary>
    public sealed class SearchEngineViewModel : DependencyObject, IViewModel, INavigationModel, IDisposable
    {
        public static readonly DependencyProperty QueryProperty = DependencyProperty.Register(
            nameof(Query), typeof(string), typeof(SearchEngineViewModel),
            new PropertyMetadata(string.Empty, (d, e) => ((SearchEngineViewModel) d).ExecuteSearch((string) e.NewValue)));

        public static readonly DependencyProperty PartIdsProperty = DependencyProperty.Register(
            nameof(PartIds), typeof(int[]), typeof(SearchEngineViewModel), new PropertyMetadata(new int[0]));

        public static readonly DependencyProperty LangFilterViewProperty = DependencyProperty.Register(
            nameof(LangFilterView), typeof(ILanguageFilterModel), typeof(SearchEngineViewModel), new PropertyMetadata(null));

        public static readonly DependencyProperty SelectedDefectProperty = DependencyProperty.Register(
            nameof(SelectedDefect), typeof(DefectIconView), typeof(SearchEngineViewModel), new PropertyMetadata(null));

        private readonly IContentLanguageProvider _languageProvider;
        private readonly IDefectIconProvider _iconProvider;
        private readonly ISearchEngineModel _searchEngine;
        private readonly PartIdsToNamesConverter _partNamesConverter = new PartIdsToNamesConverter();
        private readonly ObservableCollection<SearchElementView> _searchables = new ObservableCollection<SearchElementView>();

        /// <summary>
        /// One row per element for the life of the page, so a search or filter change reuses the
        /// rows (and their subscriptions) instead of making new ones.
        /// </summary>
        private readonly Dictionary<ISearchableElement, SearchElementView> _rows = new Dictionary<ISearchableElement, SearchElementView>();

        private readonly Subject<SearchEngineMode> _mode = new Subject<SearchEngineMode>();
        private readonly Subject<Unit> _scrollUp = new Subject<Unit>();
        private readonly ReactiveProperty<bool> _isRestored = new ReactiveProperty<bool>(false, ReactivePropertyMode.DistinctUntilChanged);

        /// <summary>
        /// True while activation or Back sets the query, which then runs no search of its own.
        /// </summary>
        private bool _applyingState;

        public SearchEngineViewModel(
            IContentLanguageProvider languageProvider,
            ILocalizationContext locContext,
            IDefectIconProvider iconProvider,
            ISearchEngineModel searchEngine,
            IJobContext jobContext,
            IDefectRatingProvider ratingProvider,
            IFeatureAvailabilityProvider featureProvider)
        {
            _languageProvider = languageProvider;
            _iconProvider = iconProvider;
            _searchEngine = searchEngine;
            // The page shows neither the job, nor the ratings, nor which sections a defect has.

            // One converter names the parts of every row and renames them when the language changes.
            locContext.Register(_partNamesConverter);

            var searchables = (ListCollectionView) CollectionViewSource.GetDefaultView(_searchables);
            foreach (var rule in SearchElementView.GetSortRules())
            {
                searchables.SortDescriptions.Add(rule);
                searchables.LiveSortingProperties.Add(rule.PropertyName);
            }

            // A search changes the scores of rows already shown, so they move to their new place.
            searchables.IsLiveSorting = true;
            Searchables = searchables;

            // The page listens to Mode while it is loaded; the rows follow the model only as long.
            // The rows are always built later on the dispatcher, after the page has set up its
            // restore.
            Mode = Observable.Using(
                () => _searchEngine.Searchables.ObserveOn(Dispatcher).Subscribe(UpdateSearchables),
                _ => _mode);

            LangFilterView = new LangFilterView(
                _languageProvider,
                FENROREX.Toolkit.Rx.ReactiveCommand.Create<int>(ExecuteSelectLanguage),
                _languageProvider.CurrentContentLanguage.Value?.Lcid ?? -1);

            SelectPart = FENROREX.Toolkit.Rx.ReactiveCommand.Create<int[]>(ExecuteSelectPart);
            SelectElement = FENROREX.Toolkit.Rx.ReactiveCommand.Create<SearchElementView>(ExecuteSelectElement);
        }

        public bool IsBound => true;

        public string Key => "search_engine";

        /// <summary>
        /// The phases of the page, each a Begin/End pair: a search scoring the rows, rows made for
        /// new elements, and the list of the rows that pass the filters and match.
        /// </summary>
        public IObservable<SearchEngineMode> Mode { get; }

        /// <summary>Signals after each search or filter change made on the page.</summary>
        public IObservable<Unit> ScrollUp => _scrollUp;

        /// <summary>The rows (<see cref="SearchElementView"/>), sorted by <see cref="SearchElementView.GetSortRules"/>.</summary>
        public ICollectionView Searchables { get; }

        /// <summary>The search text; each change runs the search.</summary>
        public string Query
        {
            get => (string) GetValue(QueryProperty);
            set => SetValue(QueryProperty, value);
        }

        /// <summary>The parts the rows must show; none shows all.</summary>
        public int[] PartIds
        {
            get => (int[]) GetValue(PartIdsProperty);
            set => SetValue(PartIdsProperty, value);
        }

        /// <summary>The content language filter, handed to the language filter page; Multi shows all languages.</summary>
        public ILanguageFilterModel LangFilterView
        {
            get => (ILanguageFilterModel) GetValue(LangFilterViewProperty);
            set => SetValue(LangFilterViewProperty, value);
        }

        /// <summary>The selected row's defect: its icon, and in Parameters the defect page to open.</summary>
        public DefectIconView SelectedDefect
        {
            get => (DefectIconView) GetValue(SelectedDefectProperty);
            set => SetValue(SelectedDefectProperty, value);
        }

        /// <summary>Takes the part ids (int[]) of the PartFilter.</summary>
        public ICommand SelectPart { get; }

        /// <summary>Takes a row (<see cref="SearchElementView"/>).</summary>
        public ICommand SelectElement { get; }

        public IReadOnlyReactiveProperty<bool> IsRestored => _isRestored;

        /// <summary>
        /// Every opening starts a new search: no text, all parts, and the content language of the
        /// <see cref="SearchEngineParameter"/>, else the current one.
        /// </summary>
        public void ApplyActivationParameter(object parameter)
        {
            var lcid = (parameter as SearchEngineParameter)?.Parameter ?? _languageProvider.CurrentContentLanguage.Value?.Lcid ?? -1;
            ApplyState(string.Empty, new int[0], lcid);
            _isRestored.Value = true;
        }

        /// <summary>
        /// Binding to a view is not supported. IsBound always reports true.
        /// </summary>
        public void Bind(IView view)
        {
            throw new NotSupportedException();
        }

        public IModelState GetState()
        {
            return new NavigationState
            {
                Query = Query,
                PartIds = PartIds,
                Lcid = LangFilterView.CurrentLanguage?.Lcid ?? -1
            };
        }

        /// <summary>
        /// Back: the same text, parts and language give the same rows again.
        /// </summary>
        public void SetState(IModelState modelState)
        {
            if (modelState is NavigationState state)
            {
                ApplyState(state.Query, state.PartIds, state.Lcid);

                // Queued behind the rows of the restored state, which the model hands over on the
                // dispatcher.
                Dispatcher.BeginInvoke((Action) (() => { _isRestored.Value = true; }));
            }
        }

        public void Dispose()
        {
            SelectedDefect?.Dispose();
            (LangFilterView as IDisposable)?.Dispose();
            _isRestored.Dispose();
            _mode.Dispose();
            _scrollUp.Dispose();
        }

        private void ApplyState(string query, int[] partIds, int lcid)
        {
            _applyingState = true;
            Query = query;
            _applyingState = false;
            PartIds = partIds;
            LangFilterView.SelectLanguageByLcid(lcid);

            // The model is shared by every search page, so the state is set on it in full.
            _searchEngine.PerformSearch(query);
            _searchEngine.SetPartFilter(partIds);
            _searchEngine.SetLanguageFilter(LangFilterView.CurrentLanguage?.Lcid ?? -1);
        }

        /// <summary>
        /// Scores the rows; the list of those that match follows from the model.
        /// </summary>
        private void ExecuteSearch(string query)
        {
            if (_applyingState)
            {
                return;
            }

            _mode.OnNext(SearchEngineMode.BeginPerformSearch);
            _searchEngine.PerformSearch(query);
            _mode.OnNext(SearchEngineMode.EndPerformSearch);
            _scrollUp.OnNext(Unit.Default);
        }

        private void ExecuteSelectPart(int[] partIds)
        {
            PartIds = partIds ?? new int[0];
            _searchEngine.SetPartFilter(PartIds);
            _scrollUp.OnNext(Unit.Default);
        }

        private void ExecuteSelectLanguage(int lcid)
        {
            // An lcid that is not a content language gives the default one.
            LangFilterView.SelectLanguageByLcid(lcid);
            _searchEngine.SetLanguageFilter(LangFilterView.CurrentLanguage?.Lcid ?? -1);
            _scrollUp.OnNext(Unit.Default);
        }

        /// <summary>
        /// Marks the row and makes its defect the selected one, opened on the defect page as a
        /// tile opens it.
        /// </summary>
        private void ExecuteSelectElement(SearchElementView row)
        {
            if (row == null)
            {
                return;
            }

            foreach (var other in _rows.Values)
            {
                other.SetSelected(ReferenceEquals(other, row));
            }

            var defect = row.Defect;
            var partIds = defect.PartIds.ToArray();
            SelectedDefect?.Dispose();
            SelectedDefect = new DefectIconView(
                row.DefectName,
                _iconProvider.GetIconData(defect.ProcessId, defect.UniId, partIds),
                new DefectMainPageParameters
                {
                    ProcessId = defect.ProcessId,
                    DefectId = defect.Id,
                    PartIds = partIds,
                    Lcid = defect.Lcid
                }) { LangFlowDirection = row.LangFlowDirection };
        }

        /// <summary>
        /// Makes rows for the elements that have none yet (first list, reload), then shows the rows
        /// of the list: the filters applied. While Back restores the page, the filters are applied
        /// unannounced, so the page keeps its scroll position.
        /// </summary>
        private void UpdateSearchables(IReadOnlyList<ISearchableElement> elements)
        {
            var newElements = elements.Where(e => !_rows.ContainsKey(e)).ToList();
            if (newElements.Count > 0)
            {
                _mode.OnNext(SearchEngineMode.BeginUpdateSearchables);
                foreach (var element in newElements)
                {
                    var row = new SearchElementView(element, _partNamesConverter, GetFlowDirectionForLanguage(element.Defect.Lcid));
                    row.SetVisible(true);
                    _rows.Add(element, row);
                }

                _mode.OnNext(SearchEngineMode.EndUpdateSearchables);
            }

            var announce = _isRestored.Value;
            if (announce)
            {
                _mode.OnNext(SearchEngineMode.BeginApplyFilters);
            }

            var rows = elements.Select(e => _rows[e]).ToList();
            foreach (var row in _searchables.Except(rows).ToList())
            {
                _searchables.Remove(row);
            }

            foreach (var row in rows.Except(_searchables).ToList())
            {
                _searchables.Add(row);
            }

            if (announce)
            {
                _mode.OnNext(SearchEngineMode.EndApplyFilters);
            }
        }

        private FlowDirection GetFlowDirectionForLanguage(int lcid)
        {
            var language = _languageProvider.ContentLanguages.Value.FirstOrDefault(l => l.Lcid == lcid);
            return language?.IsRightToLeftOriented ?? false
                ? FlowDirection.RightToLeft
                : FlowDirection.LeftToRight;
        }

        /// <summary>
        /// What SetState needs to list the same rows again.
        /// </summary>
        private class NavigationState : IModelState
        {
            public int Lcid;
            public int[] PartIds;
            public string Query;
        }
    }
}
