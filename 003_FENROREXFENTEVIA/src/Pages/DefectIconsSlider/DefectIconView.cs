/*
 * Represents one defect tile: its name, an image that arrives later through an observable, a
 * loading flag and the page parameter that a click opens. Each constructor subscribes to the image
 * stream at once. Emitted images go through ApplyImageSource, while an error or completion only
 * ends the loading state. Each property raises PropertyChanging before a real change and
 * PropertyChanged after it, and Dispose ends the image subscription.
 */
using System;
using System.ComponentModel;
using System.Reactive.Disposables;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using FantasyNet;
using FENROREX.FENTEVIA.Model.View;

namespace FENROREX.FENTEVIA.Pages.DefectIconsSlider
{
  public sealed class DefectIconView : INotifyPropertyChanging, INotifyPropertyChanged, IDisposable
  {
    private readonly IDisposable _iconUpdates;
    private string _defectName;
    private OpenPageParameters<DefectMainPageParameters> _dmpParameters;
    private FlowDirection _flowDirection;
    private ImageSource _imgSource;
    private bool _isImageLoading;
    private IViewModelParameter<(int, int[], int[])> _parameter;

    /// <summary>
    /// This tile opens the defect main page with the given parameters and leaves
    /// ImageSliderParameter null.
    /// </summary>
    public DefectIconView(string name, IObservable<IOption<BitmapImage>> dataProvider, DefectMainPageParameters commandParameter)
    {
      // The field is set before subscribing so that a synchronous first emission can already clear
      // it; writing the field also raises no notification during construction.
      _isImageLoading = true;
      _iconUpdates = dataProvider
        .Subscribe(
          image => ApplyImageSource(image.SomeOrNone()),
          _ => { IsImageLoading = false;},
          () => { IsImageLoading = false;});

      DefectName = name;
      Parameters = new OpenPageParameters<DefectMainPageParameters>
      {
        Parameter = commandParameter,
        ViewUriKey = "FENTEVIA.Keys.DefectMainPage"
      };
    }

    /// <summary>
    /// This tile opens the image slider page instead and leaves Parameters null.
    /// </summary>
    public DefectIconView(string name, IObservable<IOption<BitmapImage>> dataProvider, (int, int[], int[]) commandParameter)
    {
      _isImageLoading = true;
      _iconUpdates = dataProvider
        .Subscribe(
          image => ApplyImageSource(image.SomeOrNone()),
          _ => { IsImageLoading = false;},
          () => { IsImageLoading = false;});

      DefectName = name;
      ImageSliderParameter = new OpenPageParameters<(int, int[], int[])>
      {
        Parameter = commandParameter,
        ViewUriKey = "FENTEVIA.Keys.ImageSliderPage"
      };
    }

    public event PropertyChangedEventHandler PropertyChanged;
    public event PropertyChangingEventHandler PropertyChanging;

    public string DefectName
    {
      get { return _defectName; }
      set
      {
        if (string.Equals(_defectName, value))
        {
          return;
        }

        OnPropertyChanging();
        _defectName = value;
        OnPropertyChanged();
      }
    }

    public IViewModelParameter<(int, int[], int[])> ImageSliderParameter
    {
      get { return _parameter; }
      set
      {
        // Compared by reference, so an equal but distinct parameter object is still stored.
        if (ReferenceEquals(_parameter, value))
        {
          return;
        }

        OnPropertyChanging();
        _parameter = value;
        OnPropertyChanged();
      }
    }

    public ImageSource ImageSource
    {
      get { return _imgSource; }
      set
      {
        // When the current image is null the check yields false, so even assigning null over null
        // raises both notifications; otherwise the image's own Equals decides.
        if (_imgSource?.Equals(value) ?? false)
        {
          return;
        }

        OnPropertyChanging();
        _imgSource = value;
        OnPropertyChanged();
      }
    }

    public bool IsImageLoading
    {
      get { return _isImageLoading; }
      set
      {
        if (_isImageLoading == value)
        {
          return;
        }

        OnPropertyChanging();
        _isImageLoading = value;
        OnPropertyChanged();
      }
    }

    public FlowDirection LangFlowDirection
    {
      get { return _flowDirection; }
      set
      {
        if (_flowDirection == value)
        {
          return;
        }

        OnPropertyChanging();
        _flowDirection = value;
        OnPropertyChanged();
      }
    }

    public OpenPageParameters<DefectMainPageParameters> Parameters
    {
      get { return _dmpParameters; }
      set
      {
        if (Equals(_dmpParameters, value))
        {
          return;
        }

        OnPropertyChanging();
        _dmpParameters = value;
        OnPropertyChanged();
      }
    }

    public void Dispose()
    {
      // Clearing Parameters raises its change events before the subscription ends, and after that
      // no more images reach the tile.
      Parameters = null;
      _iconUpdates.Dispose();
    }

    private void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    private void OnPropertyChanging([CallerMemberName] string propertyName = null)
    {
      PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));
    }

    /// <summary>
    /// A null image keeps the tile loading and a non-null one ends it; in either case the value is
    /// assigned, so a later null clears an image already shown. Example: an empty option followed
    /// by an image leaves IsImageLoading true after the first and false after the second.
    /// </summary>
    private void ApplyImageSource(ImageSource image)
    {
      if (IsImageLoading && image != null) { IsImageLoading = false;}
      ImageSource = image;
    }
  }
}
