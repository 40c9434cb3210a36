/*
 * A WPF page that exposes the current index and navigation commands of the first SnapPanel inside
 * its ItemsControl as its own dependency properties, and saves and restores that index as view
 * state. On Loaded the page binds its four properties to the panel's matching properties. GetState
 * reads the bound CurrentIndex. SetState waits until the navigation model reports IsRestored as
 * true, then polls for the panel and calls its SetElementAtIndex. The pending wait lives in a
 * SerialDisposable, and Dispose cancels it.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Windows;
using System.Windows.Input;
using System.Reactive.Linq;
using System.Windows.Data;
using System.Windows.Threading;
using System.Threading.Tasks;
using System.Reactive.Subjects;
using FENROREX.FENTEVIA.Domain.UiNavigation;
using System.Reactive.Disposables;
using FENROREX.Toolkit.Wpf.Controls;
using FENROREX.Toolkit.Wpf.Toolkit;
using FantasyNet;

namespace FENROREX.FENTEVIA.Pages.DefectIconsSlider
{
    /// <summary>
    /// Interaction logic for DefectIconSlider.xaml
    /// </summary>
    public sealed partial class DefectIconSlider : FENTEVIAPageBase, IPageRestorable, IDisposable
    {
        /// <summary>
        /// Holds the SnapPanel's NextElement command once BindToSnapPanel has run, and null before
        /// that. PrevElement and ElementAtIndex below follow the same pattern.
        /// </summary>
        public static readonly DependencyProperty NextElementProperty =
            DependencyProperty.Register("NextElement", typeof(ICommand), typeof(DefectIconSlider),
                new PropertyMetadata(null));

        public static readonly DependencyProperty PrevElementProperty =
            DependencyProperty.Register("PrevElement", typeof(ICommand), typeof(DefectIconSlider),
                new PropertyMetadata(null));

        public static readonly DependencyProperty ElementAtIndexProperty =
            DependencyProperty.Register("ElementAtIndex", typeof(ICommand), typeof(DefectIconSlider),
                new PropertyMetadata(null));

        /// <summary>
        /// Stays at 0 until the binding to the panel is in place, so GetState called before Loaded
        /// saves page 0.
        /// </summary>
        public static readonly DependencyProperty CurrentIndexProperty =
            DependencyProperty.Register("CurrentIndex", typeof(int), typeof(DefectIconSlider),
                new PropertyMetadata(0));

        /// <summary>
        /// Assigning a new Disposable disposes the previous one. A second SetState call before
        /// restore finishes therefore replaces the earlier pending subscription instead of stacking
        /// a second page move.
        /// </summary>
        private readonly SerialDisposable _subs = new SerialDisposable();

        public DefectIconSlider()
        {
            InitializeComponent();
            // The panel lookup runs on Loaded rather than in the constructor, after
            // InitializeComponent has built the page.
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Fp.Some(GetSnapPanel())
                .Match(BindToSnapPanel, null);
        }

        /// <summary>
        /// A part click has just set the view model's OpenThisPageParameter; this opens that page.
        /// </summary>
        private void OpenSelectedParts(object sender, RoutedEventArgs e)
        {
            // The cast throws InvalidCastException if DataContext is not a
            // DefectIconSliderViewModel.
            CommandContext.OpenPageWithParameter.Execute(((DefectIconSliderViewModel) DataContext).OpenThisPageParameter);
        }


        private void BindToSnapPanel(SnapPanel snapPanel)
        {
            // The source is the panel object itself. These properties are registered with plain
            // PropertyMetadata, so the bindings use WPF's default one-way mode from panel to page.
            // Setting CurrentIndex on the page does not move the panel, which is why
            // SetSnapPanelPage calls the panel directly.
            var currentIndexBinding = new Binding
            {
                Source = snapPanel,
                Path = new PropertyPath("CurrentIndex"),
            };
            SetBinding(CurrentIndexProperty, currentIndexBinding);

            var nextElementBinding = new Binding
            {
                Source = snapPanel,
                Path = new PropertyPath("NextElement")
            };
            SetBinding(NextElementProperty, nextElementBinding);

            var prevElementBinding = new Binding
            {
                Source = snapPanel,
                Path = new PropertyPath("PrevElement")
            };
            SetBinding(PrevElementProperty, prevElementBinding);

            var elementAtIndexBinding = new Binding
            {
                Source = snapPanel,
                Path = new PropertyPath("ElementAtIndex")
            };
            SetBinding(ElementAtIndexProperty, elementAtIndexBinding);
        }

        private SnapPanel GetSnapPanel()
        {
            // Only the first SnapPanel found is used. The result is null when there is none, which
            // SetSnapPanelPage relies on while polling.
            return ItemsControl
                .GetChildsOfType<SnapPanel>()
                .FirstOrDefault();
        }


        public int CurrentIndex
        {
            get { return (int) GetValue(CurrentIndexProperty); }
            set { SetValue(CurrentIndexProperty, value); }
        } 

        public ICommand ElementAtIndex
        {
            get { return (ICommand) GetValue(ElementAtIndexProperty); }
            set { SetValue(ElementAtIndexProperty, value); }
        }

        public ICommand PrevElement
        {
            get { return (ICommand) GetValue(PrevElementProperty); }
            set { SetValue(PrevElementProperty, value); }
        }

        public ICommand NextElement
        {
            get { return (ICommand) GetValue(NextElementProperty); }
            set { SetValue(NextElementProperty, value); }
        }

        /// <summary>
        /// Example: if the panel shows index 3, the saved state has PageIndex 3, and a later
        /// SetState moves the panel back to index 3.
        /// </summary>
        public IViewState GetState() => new DefectIconViewState
        {
            PageIndex = CurrentIndex
        };

        public INavigationModel Model => DataContext as INavigationModel;

        public void SetState(IViewState viewState)
        {
            // View states of any other type are ignored.
            if (!(viewState is DefectIconViewState state))
                return;
            if (Model.IsRestored.Value)
            {
                SetSnapPanelPage(state.PageIndex);
            }
            else
            {
                // Waits for the first true value only. Take(1) then completes the subscription,
                // and ObserveOnDispatcher moves the page change onto the UI thread.
                _subs.Disposable = Model
                    .IsRestored
                    .Where(st => st)
                    .Take(1)
                    .ObserveOnDispatcher()
                    .Subscribe(_ => { SetSnapPanelPage(state.PageIndex); });
            }
        }

        private async void SetSnapPanelPage(int idx)
        {
            var panel = GetSnapPanel();
            // Keeps polling every 10 ms until the panel exists, because restore can arrive before
            // the ItemsControl has produced it.
            while (panel == null)
            {
                await Task.Delay(10);
                panel = GetSnapPanel();
            }

            await Task.Delay(100);
            Action<SnapPanel> moveToPage = p => { p.SetElementAtIndex(idx); };

            // The code after the awaits may run off the UI thread. In that case the move is
            // marshalled to the Dispatcher at Send, its highest priority.
            if (CheckAccess())
            {
                moveToPage(panel);
            }
            else
            {
                await Dispatcher.BeginInvoke(new Action(() => moveToPage(panel)), DispatcherPriority.Send);
            }
        }

        public void Dispose()
        {
            // Cancels a restore that is still waiting for IsRestored.
            _subs.Dispose();
        }
    }
}
