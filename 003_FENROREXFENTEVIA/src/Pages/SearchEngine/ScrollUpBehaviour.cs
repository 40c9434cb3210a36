/*
 * Scrolls a ScrollViewer back to its top whenever an attached IObservable<Unit> emits, optionally
 * debounced by an attached millisecond Throttle. Changing either attached property disposes the
 * element's current subscription and subscribes again with the current observable and throttle, so
 * the two can be set in any order. Emissions are marshalled to the dispatcher before ScrollToHome
 * runs.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;

namespace FENROREX.FENTEVIA.Pages.SearchEngine
{
    public class ScrollUpBehaviour
    {
        public static readonly DependencyProperty ObservableProperty = DependencyProperty.RegisterAttached("Observable", typeof(IObservable<Unit>), typeof(ScrollUpBehaviour), new PropertyMetadata(null, OnObservablePropertyChanged));
        public static readonly DependencyProperty ThrottleProperty = DependencyProperty.RegisterAttached("Throttle", typeof(int), typeof(ScrollUpBehaviour), new PropertyMetadata(0, OnThrottlePropertyChanged));
        /// <summary>
        /// Holds each element's live subscription so that a later change to Observable or Throttle
        /// can dispose it before resubscribing.
        /// </summary>
        private static readonly DependencyProperty DisposableProperty = DependencyProperty.RegisterAttached("Disposable", typeof(IDisposable), typeof(ScrollUpBehaviour), new PropertyMetadata((object)null));

        private static void OnThrottlePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GetDisposable(d)?.Dispose();
            SetThrottle(d, e.NewValue is int result ? result : 0);
            // Setting Throttle alone never subscribes: with no observable attached, or on an
            // element that is not a ScrollViewer, it stops after disposing the old subscription.
            if (!(GetObservable(d) is IObservable<Unit> observable) || !(d is ScrollViewer scrollViewer))
                return;
            SubscribeToObservable(d, observable, scrollViewer);
            SetObservable(d, observable);
        }

        public static void SetThrottle(DependencyObject element, int value) => element.SetValue(ThrottleProperty, value);

        public static int GetThrottle(DependencyObject element) => (int)element.GetValue(ThrottleProperty);

        private static void OnObservablePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GetDisposable(d)?.Dispose();
            // A null value or a target that is not a ScrollViewer leaves the element with no
            // active subscription.
            if (!(e.NewValue is IObservable<Unit> observable) || !(d is ScrollViewer scrollViewer))
                return;
            SubscribeToObservable(d, observable, scrollViewer);
            SetObservable(d, observable);
        }

        private static void SubscribeToObservable(DependencyObject d, IObservable<Unit> observable, ScrollViewer scrollViewer)
        {
            // Throttle is read only here, at subscription time, which is why changing it later has
            // to resubscribe.
            int throttle = GetThrottle(d);
            // With Throttle 300, emissions arriving 100 ms apart produce a single scroll 300 ms
            // after the last one, while 0 or less scrolls on every emission. ObserveOnDispatcher
            // is needed because Throttle raises on a scheduler thread and ScrollToHome must run on
            // the UI thread.
            IDisposable subscription = throttle > 0 ? observable.Throttle(TimeSpan.FromMilliseconds(throttle)).ObserveOnDispatcher().Subscribe(_ => UpdateScrollPosition(scrollViewer)) : observable.ObserveOnDispatcher().Subscribe(_ => UpdateScrollPosition(scrollViewer));
            SetDisposable(d, subscription);
        }

        private static void UpdateScrollPosition(ScrollViewer scrollViewer) => scrollViewer.ScrollToHome();

        private static void SetDisposable(DependencyObject element, IDisposable value) => element.SetValue(DisposableProperty, value);

        private static IDisposable GetDisposable(DependencyObject element) => (IDisposable)element.GetValue(DisposableProperty);

        public static void SetObservable(DependencyObject element, IObservable<Unit> value) => element.SetValue(ObservableProperty, value);

        public static IObservable<Unit> GetObservable(DependencyObject element) => (IObservable<Unit>)element.GetValue(ObservableProperty);
    }
}
