// Stand-in for the maker's toolkit (FENROREX.Toolkit.Wpf): a panel that shows one child page at a time.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FENROREX.Toolkit.Rx;

namespace FENROREX.Toolkit.Wpf.Controls
{
    /// <summary>What a view model tells a <see cref="SnapPanel"/> through its NavigationEvents.</summary>
    public enum NavEventEnum
    {
        /// <summary>The pages were replaced: go back to the first one.</summary>
        Cancel
    }

    /// <summary>
    /// Lays its children out side by side, each the size of the panel, and shows the one at
    /// CurrentIndex.
    /// </summary>
    public class SnapPanel : Panel
    {
        public static readonly DependencyProperty CurrentIndexProperty = DependencyProperty.Register(
            nameof(CurrentIndex), typeof(int), typeof(SnapPanel),
            new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.AffectsArrange, OnStateChanged));

        public static readonly DependencyProperty NavigationEventsProperty = DependencyProperty.Register(
            nameof(NavigationEvents), typeof(IObservable<NavEventEnum>), typeof(SnapPanel),
            new PropertyMetadata(null, OnNavigationEventsChanged));

        private IDisposable _navigationSubscription;

        public SnapPanel()
        {
            ClipToBounds = true;
            NextElement = ReactiveCommand.Create(() => SetElementAtIndex(CurrentIndex + 1));
            PrevElement = ReactiveCommand.Create(() => SetElementAtIndex(CurrentIndex - 1));
            ElementAtIndex = ReactiveCommand.Create<int>(SetElementAtIndex);
        }

        /// <summary>Raised when the current page or the number of pages changes.</summary>
        internal event EventHandler StateChanged;

        public int CurrentIndex
        {
            get => (int)GetValue(CurrentIndexProperty);
            set => SetValue(CurrentIndexProperty, value);
        }

        /// <summary>Events from a view model, e.g. bound to its NavigationObservable.</summary>
        public IObservable<NavEventEnum> NavigationEvents
        {
            get => (IObservable<NavEventEnum>)GetValue(NavigationEventsProperty);
            set => SetValue(NavigationEventsProperty, value);
        }

        public ICommand NextElement { get; }

        public ICommand PrevElement { get; }

        public ICommand ElementAtIndex { get; }

        internal int Count => InternalChildren.Count;

        /// <summary>Shows the page at the index, kept within the pages there are.</summary>
        public void SetElementAtIndex(int index)
        {
            CurrentIndex = Math.Max(0, Math.Min(index, InternalChildren.Count - 1));
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            var size = new Size();
            foreach (UIElement child in InternalChildren)
            {
                child.Measure(availableSize);
                size.Width = Math.Max(size.Width, child.DesiredSize.Width);
                size.Height = Math.Max(size.Height, child.DesiredSize.Height);
            }

            return size;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            for (var i = 0; i < InternalChildren.Count; i++)
            {
                InternalChildren[i].Arrange(new Rect(new Point((i - CurrentIndex) * finalSize.Width, 0), finalSize));
            }

            return finalSize;
        }

        protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved)
        {
            base.OnVisualChildrenChanged(visualAdded, visualRemoved);
            if (CurrentIndex >= InternalChildren.Count)
            {
                SetElementAtIndex(InternalChildren.Count - 1);
            }

            StateChanged?.Invoke(this, EventArgs.Empty);
        }

        private static void OnStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var panel = (SnapPanel)d;
            panel.StateChanged?.Invoke(panel, EventArgs.Empty);
        }

        private static void OnNavigationEventsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var panel = (SnapPanel)d;
            panel._navigationSubscription?.Dispose();
            panel._navigationSubscription = (e.NewValue as IObservable<NavEventEnum>)?.Subscribe(navEvent =>
                panel.Dispatcher.BeginInvoke(new Action(() => panel.SetElementAtIndex(0))));
        }
    }
}
