/*
 * Shows one image at a time from a list of defect images, with next, previous and by-index
 * commands that wrap around at the ends. An activation parameter carries either ready bitmaps or a
 * defect id with part ids. For part ids, the provider turns them into image observables. Each
 * source becomes a DefectImagePromise, which loads its image later on the dispatcher. Clearing,
 * adding and selecting all go through DispatchAccessChecked, so one caller's clear, adds and
 * select-first run in that order. Count, index, 1-based number and a navigation flag are exposed
 * as dependency properties for binding.
 */
using FantasyNet;
using FENROREX.FENTEVIA.Model.DefectDataLayer;
using FENROREX.FENTEVIA.Model.View;
using FENROREX.Toolkit.Rx;
using FENROREX.Toolkit.Wpf;
using NLog;
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace FENROREX.FENTEVIA.Pages.ImageSlider
{
    public class ImageSliderViewModel
        : DependencyObject, IViewModel
    {
        public static readonly DependencyProperty CurrentImageProperty
            = DependencyProperty.Register("CurrentImage", typeof(DefectImagePromise), typeof(ImageSliderViewModel)
                , new PropertyMetadata(null));

        public static readonly DependencyProperty ImagesCountProperty
            = DependencyProperty.Register("ImagesCount", typeof(int), typeof(ImageSliderViewModel)
                , new PropertyMetadata(0));

        public static readonly DependencyProperty CurrentImageNumberProperty
            = DependencyProperty.Register("CurrentImageNumber", typeof(int), typeof(ImageSliderViewModel)
                , new PropertyMetadata(0));

        public static readonly DependencyProperty CurrentIndexProperty
            = DependencyProperty.Register("CurrentIndex", typeof(int), typeof(ImageSliderViewModel)
                , new PropertyMetadata(0));

        public static readonly DependencyProperty HideNavigationProperty
            = DependencyProperty.Register("HideNavigation", typeof(bool), typeof(ImageSliderViewModel)
                , new PropertyMetadata(false));

        private readonly IDefectImageProvider _imageProvider;
        /// <summary>
        /// Read and changed only inside actions run through DispatchAccessChecked.
        /// </summary>
        private readonly System.Collections.Generic.List<DefectImagePromise> _images
            = new System.Collections.Generic.List<DefectImagePromise>();
        /// <summary>
        /// Holds -1 when the list is empty, because it is always the result of RepeatIndex.
        /// </summary>
        private int _currentIndex;

        public ImageSliderViewModel(IDefectImageProvider imageProvider)
        {
            _imageProvider = imageProvider;
            ShowNextImage = ReactiveCommand.Create(ExecuteShowNextImageCommand);
            ShowPrevImage = ReactiveCommand.Create(ExecuteShowPrevImageCommand);
            SetImageByIndex = ReactiveCommand.Create<Int32>(ExecuteSetImageByIndex);
        }

        /// <summary>
        /// The argument goes through the same wrapping as next and previous, so an out-of-range
        /// index does not throw.
        /// </summary>
        private void ExecuteSetImageByIndex(Int32 idx)
        {
            SetImageAt(idx);
        }

        public DefectImagePromise CurrentImage
        {
            get { return (DefectImagePromise) GetValue(CurrentImageProperty); }
            set { SetValue(CurrentImageProperty, value); }
        }

        /// <summary>
        /// On the owning thread the action runs at once. Otherwise BeginInvoke queues it and
        /// returns before it runs, so callers cannot read its effects straight after the call.
        /// </summary>
        private void DispatchAccessChecked(Action action)
        {
            if (CheckAccess())
            {
                action();
                return;
            }

            Dispatcher.BeginInvoke(action);
        }

        private void AddToImageCollection(IObservable<IOption<BitmapImage>> img)
        {
            DispatchAccessChecked(() =>
            {
                _images.Add(new DefectImagePromise(img));
                ImagesCount = _images.Count;
            });
        }

        private void ClearImageList()
        {
            DispatchAccessChecked(
                () =>
                {
                    // Disposing each promise ends its subscription and clears its ImageSource
                    // before the list drops it.
                    _images.ForEach(i => i.Dispose());
                    _images.Clear();
                    ImagesCount = 0;
                });
        }

        public ICommand ShowNextImage { get; }
        public ICommand ShowPrevImage { get; }
        public ICommand SetImageByIndex { get; }

        private void ExecuteShowNextImageCommand()
        {
            SetImageAt(_currentIndex + 1);
        }

        private void ExecuteShowPrevImageCommand()
        {
            SetImageAt(_currentIndex - 1);
        }

        /// <summary>
        /// Bind is not supported, and IsBound always reports true.
        /// </summary>
        public bool IsBound => true;
        public string Key => "image_slider";

        public int ImagesCount
        {
            get { return (int) GetValue(ImagesCountProperty); }
            set { SetValue(ImagesCountProperty, value); }
        }

        public int CurrentImageNumber
        {
            get { return (int) GetValue(CurrentImageNumberProperty); }
            set { SetValue(CurrentImageNumberProperty, value); }
        }

        public int CurrentIndex
        {
            get { return (int) GetValue(CurrentIndexProperty); }
            set { SetValue(CurrentIndexProperty, value); }
        }

        public bool HideNavigation
        {
            get { return (bool)GetValue(HideNavigationProperty); }
            set { SetValue(HideNavigationProperty, value); }
        }

        public void ApplyActivationParameter(object parameter)
        {
            // Both parameter shapes are tried in turn. A parameter of any other type reaches
            // neither UpdateView overload.
            Fp.Some(parameter as IViewModelParameter<(int defectUniId, int[] partIds, int[] partIdsForExclude)>)
                .Map(p => p.Parameter)
                .Match(UpdateView, null);

            Fp.Some(parameter as IViewModelParameter<System.Collections.Generic.IEnumerable<BitmapImage>>)
                .Map(p => p.Parameter)
                .Match(UpdateView, null);
        }

        private void UpdateView(System.Collections.Generic.IEnumerable<BitmapImage> images)
        {
            ClearImageList();
            foreach (var image in images)
            {
                AddToImageCollection(Observable.Return(Fp.Some(image)));
            }

            // Queued after the adds when off the UI thread, so index 0 is chosen from the new
            // list.
            SetImageAt(0);
        }

        public void Bind(IView view)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Wraps an index into the list. An empty list gives -1, an in-range index is kept, past
        /// the end gives 0, and any negative gives the last. With 5 images, 5 becomes 0 and -1 (or
        /// -3) becomes 4.
        /// </summary>
        private int RepeatIndex(int i)
        {
            if (_images.Count == 0)
                return -1;
            if (i >= 0)
            {
                return i < _images.Count
                    ? i
                    : 0;
            }

            return _images.Count - 1;
        }

        private void SetImageAt(int i)
        {
            DispatchAccessChecked(
                () =>
                {
                    // Wrapped here, after any queued clear and adds, so it reads the new list.
                    _currentIndex = RepeatIndex(i);
                    // With an empty list nothing is set, so CurrentImage and the other properties
                    // keep their previous values.
                    if (_currentIndex >= 0)
                    {
                        CurrentImage = _images[_currentIndex];
                        // One-based for display; index 2 shows as 3.
                        CurrentImageNumber = _currentIndex + 1;

                        // SetCurrentValue changes the value without replacing a binding set on
                        // CurrentIndex.
                        SetCurrentValue(CurrentIndexProperty, _currentIndex);
                        // True only above nine images; 10 images hide navigation, 9 do not.
                        HideNavigation = _images.Count > 9;
                    }
                });

        }

        private void UpdateView((int defectUniId, int[] partIds, int[] partIdsForExclude) parameters)
        {
            ClearImageList();
            var (defectUniId, ids, partIdsForExclude) = parameters;

            // Each part id yields a sequence of observables. Each observable becomes one promise,
            // so the count grows before any bitmap has arrived.
            foreach (var imageObservables in ids.Select(pid => _imageProvider.GetImages(defectUniId, pid, partIdsForExclude)))
            {
                foreach (var imageObservable in imageObservables)
                    AddToImageCollection(imageObservable);
            }

            SetImageAt(0);
        }
    }

    /// <summary>
    /// Holds one image that arrives through an observable. The subscription starts in the
    /// constructor and lasts until Dispose, which also clears the image.
    /// </summary>
    public sealed class DefectImagePromise : DependencyObject, IDisposable
    {
        public static readonly DependencyProperty ImageSourceProperty
            = DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(DefectImagePromise)
                , new PropertyMetadata(null));

        private readonly IDisposable _promiseDisposable;

        public DefectImagePromise(IObservable<IOption<BitmapImage>> observable)
        {
            // ObserveOn the promise's own Dispatcher, which is that of the creating thread.
            // Promises are built inside dispatched actions, so ImageSource is set on that thread.
            _promiseDisposable = observable
                .ObserveOn(Dispatcher)
                .Subscribe(UpdateImageSource);
        }
        public ImageSource ImageSource
        {
            get { return (ImageSource)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }

        private void UpdateImageSource(IOption<BitmapImage> imageBuffer)
        {
            // An empty option clears the image rather than keeping an older one.
            imageBuffer.Match
            (image => { ImageSource = image; },
                () => { ImageSource = null; });
        }

        public void Dispose()
        {
            // Cleared before unsubscribing, so a bound view stops showing the bitmap.
            ImageSource = null;
            _promiseDisposable.Dispose();
        }
    }
}
