/*
 * Drives a paged grid of defect tiles for one process and a set of selected parts. An activation
 * parameter or restored state is stored and turned into tiles on a background task. A change of
 * content language rebuilds the same tiles in the new language. Both paths run FillCollection
 * under the shared lock: it queries the defects, keeps those that touch any selected part, cuts
 * them into pages of eight and swaps in a fresh page collection, then disposes the old tiles.
 * After an activation rebuild the model emits Cancel on its navigation stream and marks itself
 * restored.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using FantasyNet;
using FENROREX.FENTEVIA.Domain.UiNavigation;
using FENROREX.FENTEVIA.Model.DefectDataLayer;
using FENROREX.FENTEVIA.Model.Domain.Interfaces;
using FENROREX.FENTEVIA.Model.Languages;
using FENROREX.FENTEVIA.Model.View;
using FENROREX.Toolkit.Rx;
using FENROREX.Toolkit.Wpf;
using FENROREX.Toolkit.Wpf.Controls;
using MoreLinq;
using NLog;
using Reactive.Bindings;
using ReactiveProperty = Reactive.Bindings.ReactiveProperty<bool>;

namespace FENROREX.FENTEVIA.Pages.DefectIconsSlider
{
  public sealed class DefectIconSliderViewModel : INotifyPropertyChanged, IViewModel, INavigationModel, IDisposable
  {
    private static readonly Logger Logger = LogManager.GetLogger(nameof(DefectIconSliderViewModel));
    /// <summary>
    /// Set to true after each activation rebuild; the distinct mode means a later activation
    /// setting true again raises no new notification, and nothing in this class sets it back to
    /// false.
    /// </summary>
    private readonly ReactiveProperty _isRestored =
      new ReactiveProperty(false, ReactivePropertyMode.DistinctUntilChanged);

    /// <summary>
    /// Only UpdateViewAndResetUi pushes to this stream, always with Cancel.
    /// </summary>
    private readonly Subject<NavEventEnum> _navigationCommand = new Subject<NavEventEnum>();
    private readonly IDataLayer _dataLayer;
    private readonly IDefectIconProvider _iconProvider;
    private readonly IContentLanguageProvider _languageProvider;
    private readonly IDisposable _languageSubscription;
    /// <summary>
    /// Held while the tiles are rebuilt, so an activation and a language change never rebuild
    /// at the same time or read parameters half-stored.
    /// </summary>
    private readonly object _updateLock = new object();
    private int _currentPageIndex;
    /// <summary>
    /// Each inner collection is one page of at most eight tiles.
    /// </summary>
    private ObservableCollection<ObservableCollection<DefectIconView>> _defectIcons;
    private OpenPageParameters<DefectIconSliderParameters> _openThisPageParameter;
    /// <summary>
    /// Null until the first activation stores parameters, and the language subscription skips every
    /// change while it is null.
    /// </summary>
    private int[] _partIds;
    private int _processId;

    public DefectIconSliderViewModel(
      IDefectIconProvider iconProvider,
      IDataLayer dataLayer,
      IContentLanguageProvider languageProvider)
    {
      _iconProvider = iconProvider;
      _dataLayer = dataLayer;
      _languageProvider = languageProvider;

      // Rebuilds only once part ids are known and only when the language id really changes. It
      // reuses the stored process and parts and, unlike activation, sends no navigation event.
      _languageSubscription = _languageProvider.CurrentContentLanguage
        .Where(lang => lang != null && _partIds != null)
        .DistinctUntilChanged(lang => lang.Lcid)
        .Subscribe(_ => UpdateView());

      SelectPart = FENROREX.Toolkit.Rx.ReactiveCommand.Create<int[]>(ExecuteSelectPartCommand);
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public int CurrentPageIndex
    {
      get { return _currentPageIndex; }
      set
      {
        if (value == _currentPageIndex)
        {
          return;
        }

        _currentPageIndex = value;
        OnPropertyChanged();
      }
    }

    public ObservableCollection<ObservableCollection<DefectIconView>> DefectIcons
    {
      get { return _defectIcons; }
      set
      {
        if (Equals(value, _defectIcons))
        {
          return;
        }

        _defectIcons = value;
        OnPropertyChanged();
      }
    }

    public bool IsBound => true;
    public string Key => "defect_icon_slider";

    public IObservable<NavEventEnum> NavigationObservable => _navigationCommand;

    public OpenPageParameters<DefectIconSliderParameters> OpenThisPageParameter
    {
      get { return _openThisPageParameter; }
      set
      {
        if (Equals(value, _openThisPageParameter))
        {
          return;
        }

        _openThisPageParameter = value;
        OnPropertyChanged();
      }
    }

    public int[] PartIds
    {
      get { return _partIds; }
      // Arrays compare by reference here, so a new array with the same ids is still stored and
      // still raises PropertyChanged.
      set
      {
        if (Equals(value, _partIds))
        {
          return;
        }

        _partIds = value;
        OnPropertyChanged();
      }
    }

    public int ProcessId
    {
      get { return _processId; }
      set
      {
        if (value == _processId)
        {
          return;
        }

        _processId = value;
        OnPropertyChanged();
      }
    }

    public ICommand SelectPart { get; }

    /// <summary>
    /// Parameters of another type are ignored. The rebuild runs on a background task so the caller
    /// never waits for the defect query; a failure there is logged.
    /// </summary>
    public void ApplyActivationParameter(object parameter)
    {
      (parameter as OpenPageParameters<DefectIconSliderParameters>)
        .Some()
        .Match(param =>
        {
          Task.Run(() =>
          {
            try
            {
              lock (_updateLock)
              {
                // Must come before the rebuild, because FillCollection reads _processId and
                // _partIds.
                StoreParameters(param.Parameter);
                UpdateViewAndResetUi();
              }
            }
            catch (Exception e)
            {
              Logger.Error(e, "Defect tiles could not be built.");
            }
          });
        });
    }

    public void Bind(IView view)
    {
    }

    private void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Turns one batch into one page. Every tile gets the current process, its own defect id, the
    /// same PartIds array and the language id, which is read once per page. Each tile also takes a
    /// flow direction from the language's right-to-left flag.
    /// </summary>
    private void CreateAndAddToCollection(
      IEnumerable<(string name, IObservable<IOption<BitmapImage>> imgSource, int defectId)> iconBatch,
      ObservableCollection<ObservableCollection<DefectIconView>> collection)
    {
      var lcid = _languageProvider.CurrentContentLanguage.Value.Lcid;
      var direction = _languageProvider.CurrentContentLanguage.Value?.IsRightToLeftOriented ?? false
        ? System.Windows.FlowDirection.RightToLeft
        : System.Windows.FlowDirection.LeftToRight;

      var batch = new ObservableCollection<DefectIconView>();

      foreach (var (name, imgSource, defectId) in iconBatch)
      {
        batch.Add(new DefectIconView(
          name,
          imgSource,
          new DefectMainPageParameters
          {
            ProcessId = ProcessId,
            DefectId = defectId,
            PartIds = PartIds,
            Lcid = lcid
          }) {LangFlowDirection = direction});
      }

      collection.Add(batch);
    }

    /// <summary>
    /// Disposing each tile ends its icon subscription; a null collection, as before the first
    /// rebuild, does nothing.
    /// </summary>
    private void DisposeCollection(IReadOnlyCollection<ObservableCollection<DefectIconView>> collection)
    {
      if (collection == null)
      {
        return;
      }

      foreach (var subCollection in collection)
      {
        foreach (var iconView in subCollection)
        {
          iconView.Dispose();
        }
      }
    }

    /// <summary>
    /// Only stores a new OpenThisPageParameter for this page with the current process and the given
    /// parts. PartIds is left unchanged and no rebuild runs, so the tiles change only once a
    /// parameter with those parts reaches ApplyActivationParameter.
    /// </summary>
    private void ExecuteSelectPartCommand(int[] partIds)
    {
      // fire off navigation event
      OpenThisPageParameter = new OpenPageParameters<DefectIconSliderParameters>
      {
        ViewUriKey = "FENTEVIA.Keys.DefectIconSliderPage",
        Parameter = new DefectIconSliderParameters
        {
          ProcessId = ProcessId,
          PartIds = partIds
        }
      };
    }

    private void FillCollection()
    {
      // Example: with 20 defects whose part ids share at least one id with _partIds, Batch(8)
      // yields pages of 8, 8 and 4 tiles. Defects that share no id are dropped, and no match at
      // all gives an empty DefectIcons.
      var iconBatches = _dataLayer
        .GetDefects(_processId, _languageProvider.CurrentContentLanguage.Value.Lcid)
        .Where(d => d.PartIds.Intersect(_partIds).Any())
        .Select(d => (name: GetDefectName(d), imgSource: _iconProvider.GetIconData(_processId, d.UniId, _partIds),
          defectId: d.Id))
        .ToList()
        .Batch(8)
        .ToList();

      // make sure any current dataProvider is disposed. We dont want any concurrency issues here
      var toDispose = DefectIcons;
      // The collection is filled while no binding sees it, so the UI gets one DefectIcons change
      // instead of one notification per tile.
      var newCollection = new ObservableCollection<ObservableCollection<DefectIconView>>();

      // this is the best performing way to create and insert 40+ objects into observable collections while
      // we do not operate on UI threads
      foreach (var iconBatch in iconBatches)
      {
        CreateAndAddToCollection(iconBatch, newCollection);
      }

      // now allocate the new collection. We want the UI to hang as short as possible
      DefectIcons = newCollection;

      // now dispose the last collection. We don't need it to run on UI thread, so hand it to a bg thread
      Task.Run(() => { DisposeCollection(toDispose); });
    }

    private string GetDefectName(IDefect defect)
    {
      return defect.Name;
    }

    private void StoreParameters(DefectIconSliderParameters parameters)
    {
      ProcessId = parameters.ProcessId;
      PartIds = parameters.PartIds;
    }

    private void UpdateView()
    {
      lock (_updateLock)
      {
        FillCollection();
      }
    }

    /// <summary>
    /// Runs only while the activation path holds the lock. It signals Cancel and sets IsRestored
    /// after the new tiles are already assigned.
    /// </summary>
    private void UpdateViewAndResetUi()
    {
      FillCollection();

      _navigationCommand.OnNext(NavEventEnum.Cancel);
      _isRestored.Value = true;
    }

    public IReadOnlyReactiveProperty<bool> IsRestored => _isRestored;
    /// <summary>
    /// Captures the process and the very same PartIds array, not a copy.
    /// </summary>
    public IModelState GetState()
    {
      return new NavigationState
      {
        SelectedParts = _partIds,
        SelectedProcess = _processId
      };
    }

    /// <summary>
    /// State of any other type is ignored. Otherwise the stored process and parts are wrapped in a
    /// page parameter with no view key and replayed through the normal activation path, so a
    /// restore also sends Cancel and sets IsRestored.
    /// </summary>
    public void SetState(IModelState modelState)
    {
      if (!(modelState is NavigationState stateData))
      {
        return;
      }

      var parameter = new OpenPageParameters<DefectIconSliderParameters>
      {
        Parameter = new DefectIconSliderParameters
        {
          PartIds = stateData.SelectedParts,
          ProcessId = stateData.SelectedProcess
        }
      };

      Task.Run(() => { ApplyActivationParameter(parameter); });
    }

    public void Dispose()
    {
      // Stopping the language subscription first keeps a language rebuild from starting while the
      // tiles and streams are disposed.
      _languageSubscription.Dispose();
      DisposeCollection(DefectIcons);
      _isRestored.Dispose();
      _navigationCommand.Dispose();
    }

    private class NavigationState : IModelState
    {
      public int[] SelectedParts;
      public int SelectedProcess;
    }
  }
}
