/*
 * Builds a collapsible top menu from the TopMenuElement items in its DataContext, with one toggle
 * button per item. Options act like radio buttons: checking one unchecks the others, tells its
 * element, and shows that element's modal page; unchecking the last one hides the modal page. A
 * blocking element, while it is checked, disables the other options and the main toggle and
 * swallows their clicks. Elements can also request activation or deactivation from any thread, and
 * these requests are marshalled to the dispatcher. If the mouse leaves while no option is checked,
 * the menu closes after 1.5 seconds unless the mouse comes back first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using FENROREX.Toolkit.Wpf;
using FantasyNet;
using System.Windows.Threading;
using MoreLinq;

namespace FENROREX.FENTEVIA.TopMenu
{
    public sealed partial class TopMenuUserControl : UserControl, IDisposable
    {
        /// <summary>
        /// Elements whose model events are subscribed, kept so they can be unsubscribed when the
        /// DataContext changes.
        /// </summary>
        private readonly List<TopMenuElement> _topMenuElements = new List<TopMenuElement>();
        /// <summary>
        /// Option buttons in display order, parallel to the children added to OptionsContainer.
        /// </summary>
        private readonly List<ToggleButton> _toggles = new List<ToggleButton>();
        /// <summary>
        /// Holds the pending auto-hide timer; assigning a new value disposes the previous one,
        /// which cancels it.
        /// </summary>
        private readonly SerialDisposable _serial = new SerialDisposable();

        public ICommand ShowModalPage { get; set; }

        public ICommand HideModalPage { get; set; }

        public TopMenuUserControl()
        {
            InitializeComponent();
            DataContextChanged += RecreateMenuElements;
            MouseLeave += StartHideTimer;
            MouseEnter += StopHideTimer;
        }

        /// <summary>
        /// No timer starts while an option is checked, so an open page never collapses the menu.
        /// </summary>
        private void StartHideTimer(object sender, MouseEventArgs e)
        {
            if (_toggles.Any(t => t.IsChecked ?? false)) return;
            // The timer fires on a background scheduler, so it must move back to the dispatcher
            // before it touches the toggle.
            _serial.Disposable = Observable.Timer(TimeSpan.FromSeconds(1.5))                
                 .ObserveOn(Dispatcher)
                .Subscribe(_ => TopMenuMainToggle.IsChecked = false);
        }


        /// <summary>
        /// Setting null disposes the pending timer, so re-entering within 1.5 seconds keeps the
        /// menu open.
        /// </summary>
        private void StopHideTimer(object sender, MouseEventArgs e) => _serial.Disposable = null;


        /// <summary>
        /// All old handlers are detached before rebuilding, so a repeated DataContext change never
        /// leaves double subscriptions; a DataContext that is not enumerable leaves the menu empty.
        /// </summary>
        private void RecreateMenuElements(object sender, DependencyPropertyChangedEventArgs e)
        {
            _topMenuElements.ForEach(te => 
            {
                te.DeactivatedFromModel -= OnViewDeactivationRequested;
                te.ActivatedFromModel -= OnViewActivationRequested;
            });
            _topMenuElements.Clear();

            _toggles.ForEach(t =>
            {
                t.Checked -= OnOptionChecked;
                t.Unchecked -= OnOptionUnchecked;
                t.PreviewMouseDown -= PreviewMouseDownRadioButton;
            });
            _toggles.Clear();

            OptionsContainer.Children.Clear();
            // Buttons are created in ascending Order, for example elements with Order 2, 0, 1
            // appear as 0, 1, 2.
            foreach (var elem in (DataContext as IEnumerable)?.OfType<TopMenuElement>().OrderBy(elem => elem.Order) ?? Enumerable.Empty<TopMenuElement>())
            {
                CreateElementMenu(elem);
                elem.DeactivatedFromModel += OnViewDeactivationRequested;
                elem.ActivatedFromModel += OnViewActivationRequested;
                _topMenuElements.Add(elem);
            }
        }

        private void OnViewActivationRequested(object sender, EventArgs e)
        {
             // The activation is wrapped as an action that runs at once on the UI thread, or else
             // is queued through BeginInvoke.
             Fp.Some(sender as TopMenuElement)
                .Map<TopMenuElement, System.Action>((elem) => () => Activate(elem))
                .Either(_ => Dispatcher.CheckAccess(),
                        activateAction => activateAction,
                        activateAction => new Action(() => Dispatcher.BeginInvoke(activateAction)))
                .EitherResult()
                .Match(action => action());
        }

        /// <summary>
        /// Keys match case-insensitively; checking the toggle raises OnOptionChecked, which does
        /// the exclusive checking and shows the page.
        /// </summary>
        private void Activate(IView elem)
        {
            _toggles.FirstOrDefault(t => (t.DataContext as IView)?.Key.Equals(elem.Key, StringComparison.InvariantCultureIgnoreCase) ?? false)
                    .AsOption()
                    .Match(t => 
                    {
                        t.IsChecked = true;
                        TopMenuMainToggle.IsChecked = true;
                    });              
        }

        /// <summary>
        /// Off the UI thread the handler requeues itself with the same arguments, so the toggle is
        /// only touched on the dispatcher.
        /// </summary>
        private void OnViewDeactivationRequested(object sender, EventArgs e)
        {
            if(Dispatcher.CheckAccess())
            {
                Action action = () =>
                {
                    if(sender is TopMenuElement elem)
                    {
                        _toggles.FirstOrDefault(t => (t.DataContext as TopMenuElement)?.Key.Equals(elem.Key, StringComparison.InvariantCultureIgnoreCase) ?? false)
                                .AsOption()
                                .Match(t =>
                                {
                                    t.IsChecked = false;
                                    this.TopMenuMainToggle.IsChecked = false;
                                });
                    }
                };

                action();
            }
            else
                Dispatcher.BeginInvoke(new Action(()=>OnViewDeactivationRequested(sender, e)));
        }

        /// <summary>
        /// Unchecking every option raises OnOptionUnchecked for each checked one, which notifies
        /// the models and hides the modal page.
        /// </summary>
        private void OnUncheckedToggle(object sender, RoutedEventArgs e)
        {
            TopMenuBack.Visibility = CloseAppButton.Visibility = OptionsContainer.Visibility = Visibility.Hidden;
            _toggles.ForEach(toggle => toggle.IsChecked = false);
        }

        private void OnCheckedToggle(object sender, RoutedEventArgs e)
        {
            TopMenuBack.Visibility = CloseAppButton.Visibility = OptionsContainer.Visibility = Visibility.Visible;
        }

        private void CreateElementMenu(TopMenuElement elem)
        {
            // The element is the button's DataContext, which is how every handler maps a button
            // back to its element and key.
            var childButton = new ToggleButton
            {
                DataContext = elem,
                Style = (Style)Resources["MenuItemRadioButtonTemplate"],
                IsThreeState = false,
                Width = 84,
                Height = 84              
            };
            childButton.Checked += OnOptionChecked;
            childButton.Unchecked += OnOptionUnchecked;
            childButton.PreviewMouseDown += PreviewMouseDownRadioButton;

            OptionsContainer.Children.Add(childButton);
            _toggles.Add(childButton);
        }

        /// <summary>
        /// When the checked option blocks the menu, every mouse down on any option is marked
        /// handled, so the user cannot switch or close it by clicking.
        /// </summary>
        private void PreviewMouseDownRadioButton(object sender,MouseButtonEventArgs e)
        {
            var checkedButton = _toggles.FirstOrDefault(t => t.IsChecked ?? false);
            if (checkedButton != null)
                e.Handled = (checkedButton.DataContext as TopMenuElement)?.IsBlocksMenu ?? false;
        }

        private void OnOptionUnchecked(object sender, RoutedEventArgs e)
        {
            if(sender is ToggleButton rb)
            {
                if(rb.DataContext is TopMenuElement me)
                {        
                    // All options are re-enabled first; the main toggle stays disabled only if an
                    // option that is still checked blocks the menu.
                    _toggles.ForEach(ch => ch.IsEnabled = true);
                    var checkedToggle = _toggles.FirstOrDefault(t => t.IsChecked == true);
                    TopMenuMainToggle.IsEnabled = (checkedToggle?.DataContext as TopMenuElement)?.IsBlocksMenu != true;

                    me.NotifyModelUnchecked();
                    // The modal page is hidden only once no option is left checked, so switching
                    // from one option to another does not hide the new page.
                    if (_toggles.All(t => !(t.IsChecked ?? false)))
                        HideModalPage?.Execute(me.ModalPageUriKey);
                }
            }
        }

        private void OnOptionChecked(object sender, RoutedEventArgs e)
        {
            if (sender is ToggleButton cb && cb.DataContext is TopMenuElement me)
            {
                // The element is notified before the other options are unchecked, so their
                // unchecked notifications come after this checked one.
                me.NotifyModelChecked();
                ShowModalPage?.Execute(me.ModalPageUriKey);
                foreach (var ch in _toggles)
                {
                    if (!ch.Equals(cb))
                        if (ch.IsChecked ?? false)
                            ch.IsChecked = false;
                }

                // Each uncheck above enables every toggle again, so a blocking option disables
                // the others only after all of them are unchecked.
                foreach (var ch in _toggles)
                {
                    if(me.IsBlocksMenu && !ch.Equals(cb))
                    {
                        TopMenuMainToggle.IsEnabled = false;
                        ch.IsEnabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first element whose key matches case-insensitively, typed as IView.
        /// </summary>
        public IOption<IView> GetViewByKey(string key) => _topMenuElements.FirstOrDefault(t => t.Key.Equals(key, StringComparison.InvariantCultureIgnoreCase)).AsOption().Map(o => (IView)o);

        public void ActivateView(string key)
        {
            var toggle = _toggles.FirstOrDefault(t => (t.DataContext as TopMenuElement)?.Key.Equals(key, StringComparison.InvariantCultureIgnoreCase) ?? false);
            if (toggle == null) return;         
            // The main toggle is opened before the option is checked, so the option's page appears
            // inside a visible menu.
            if (!(TopMenuMainToggle.IsChecked ?? false)) TopMenuMainToggle.IsChecked = true;
            if (!(toggle.IsChecked ?? false)) toggle.IsChecked = true;
        }

        public void DeactivateView(string key)
        {
            var toggle = _toggles.FirstOrDefault(t => (t.DataContext as TopMenuElement)?.Key.Equals(key, StringComparison.InvariantCultureIgnoreCase) ?? false);
            if (toggle == null) return;
            // Deactivating one view also collapses the whole menu.
            if (TopMenuMainToggle.IsChecked ?? false) TopMenuMainToggle.IsChecked = false;
            if (toggle.IsChecked ?? false) toggle.IsChecked = false;
        }

        /// <summary>
        /// Disposing cancels any pending auto-hide timer.
        /// </summary>
        public void Dispose() => _serial.Dispose();
    }
}
