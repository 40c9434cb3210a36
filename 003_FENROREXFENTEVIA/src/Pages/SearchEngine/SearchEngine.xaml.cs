using System;
using System.Collections.Specialized;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows;
using FENROREX.FENTEVIA.Domain.UiNavigation;

namespace FENROREX.FENTEVIA.Pages.SearchEngine {
  public partial class SearchEngine: FENTEVIAPageBase, IPageRestorable {
    /// <summary>
    /// Item count saved with the view state; after a restore, the pinned height is released only
    /// once the list holds exactly this many items.
    /// </summary>
    private int _targetCount;
    /// <summary>
    /// Subscription to the current view model's Mode stream; it is ended on unload or when the data
    /// context is replaced.
    /// </summary>
    private IDisposable _modeDisposable;

    public SearchEngine() {
      InitializeComponent();

      DataContextChanged += DataContextChangedEventHandler;
      Unloaded += UnloadedEventHandler;
    }

    private void UnloadedEventHandler(object sender, RoutedEventArgs e) {
      _modeDisposable?.Dispose();
    }

    private void DataContextChangedEventHandler(object sender, DependencyPropertyChangedEventArgs e) {
      // A replaced view model's subscription ends here, so it no longer drives this page.
      _modeDisposable?.Dispose();
      // Only a SearchEngineViewModel gets a subscription; any other data context leaves the page
      // unsubscribed.
      if (e.NewValue is SearchEngineViewModel viewModel) {
        _modeDisposable = viewModel.Mode
                                   .ObserveOnDispatcher()
                                   .Subscribe(ProcessModeChanges);
      }
    }

    /// <summary>
    /// Pins the list's MinHeight to its current height while items are replaced and frees it
    /// afterwards, so the scroll view doesn't collapse mid-update. Filtering and searching also
    /// scroll back to the top. Values outside the enum throw.
    /// </summary>
    private void ProcessModeChanges(SearchEngineMode mode) {
      switch (mode) {
        case SearchEngineMode.BeginApplyFilters: {
          SearchablesScrollView.ScrollToVerticalOffset(0);

          break;
        }
        case SearchEngineMode.EndApplyFilters: {
          SearchablesItemControl.MinHeight = 0;

          break;
        }
        case SearchEngineMode.BeginUpdateSearchables: {
          // Freezing the current height keeps the scroll position stable while searchables are
          // swapped.
          SearchablesItemControl.MinHeight = SearchablesItemControl.ActualHeight;

          break;
        }
        case SearchEngineMode.BeginPerformSearch: {
          SearchablesScrollView.ScrollToVerticalOffset(0);

          SearchablesItemControl.MinHeight = SearchablesItemControl.ActualHeight;

          break;
        }
        case SearchEngineMode.Undefined:
        case SearchEngineMode.EndUpdateSearchables:
        case SearchEngineMode.EndPerformSearch:
          break;
        default:
          throw new ArgumentOutOfRangeException(nameof(mode), mode, null);
      }
    }

    /// <summary>
    /// Captures scroll offset, list height and item count so a later SetState can rebuild the same
    /// view.
    /// </summary>
    public IViewState GetState() {
      var scrollPosition   = SearchablesScrollView.ContentVerticalOffset;
      var searchableHeight = SearchablesItemControl.ActualHeight;

      return new SearchEngineViewState {
        ScrollPosition        =scrollPosition,
        ContentHeight         =searchableHeight,
        SearchablesTargetCount=SearchablesItemControl.Items.Count
      };
    }

    public INavigationModel Model => DataContext as INavigationModel;

    /// <summary>
    /// Restores height and offset at once, then listens to the items until they refill to the saved
    /// count.
    /// </summary>
    public void SetState(IViewState viewState) {
      if (viewState is SearchEngineViewState state) {
        UpdateState(state);

        ((INotifyCollectionChanged) SearchablesItemControl.Items).CollectionChanged += SearchEngine_CollectionChanged;
      }
    }

    private void UpdateState(SearchEngineViewState state) {
      _targetCount = state.SearchablesTargetCount;

      // Height is pinned before scrolling so the saved offset is reachable while the list is still
      // empty.
      SearchablesItemControl.MinHeight = state.ContentHeight;
      SearchablesScrollView.ScrollToVerticalOffset(state.ScrollPosition);
    }

    private async void SearchEngine_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
      // For example, with a saved count of 30, each change is ignored until the 30th item arrives.
      if (SearchablesItemControl.Items.Count != _targetCount) {
        return;
      }

      ((INotifyCollectionChanged) SearchablesItemControl.Items).CollectionChanged -= SearchEngine_CollectionChanged;

      // Waits 50 ms before releasing the pinned height.
      await Task.Delay(50);

      SearchablesItemControl.MinHeight = 0;
    }

    private class SearchEngineViewState: IViewState {
      public double ScrollPosition;
      public double ContentHeight;
      public int    SearchablesTargetCount;
    }
  }
}
