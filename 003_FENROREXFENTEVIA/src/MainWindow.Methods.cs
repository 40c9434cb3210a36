/*
 * Routes page requests for the main window. Commands and IMainWindow calls turn a resource key
 * into a Uri, then either hand it to _navigation for ViewFrame or navigate ModalPagesFrame
 * directly and set IsShowModalPage. A modal request with a parameter stores it in _lastParameter.
 * When the page loads, OnModalPageLoaded applies it to the view model that _connector returns for
 * the page's ViewKey metadata, so it must be stored before the frame finishes loading. The load
 * handlers on both frames set CommandContext, read page metadata flags and register each page for
 * localization while it is loaded.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reactive;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using FantasyNet;
using FENROREX.FENTEVIA.Domain.UiNavigation;
using FENROREX.FENTEVIA.Model.View;
using FENROREX.FENTEVIA.Pages;
using FENROREX.FENTEVIA.ViewModel;
using FENROREX.FENTEVIA.ViewModel.Windows;
using FENROREX.Toolkit.Rx;
using FENROREX.Toolkit.Wpf;
using FENROREX.Toolkit.Wpf.Attached;
using static FantasyNet.Fp;
using NLog;

namespace FENROREX.FENTEVIA
{
    public partial class MainWindow
    {

        #region Fields

        private static readonly Logger Logger = LogManager.GetLogger(nameof(MainWindow));
        /// <summary>
        /// Holds the parameter of the latest modal request made with a parameter; opening a modal
        /// page by Uri resets it to None so the page does not get an old parameter.
        /// </summary>
        private IOption<IViewModelParameter> _lastParameter = None<IViewModelParameter>();

        #endregion Fields

        #region Commands

        private void ExecuteSwitchFullscreenMode()
        {
            _fullScreenSwitcher.ToggleFullscreen();
        }

        private void ExecuteShowModalPageWithParameter(IViewModelParameter parameter)
        {
            ShowPageModal(parameter);
        }

        private void ExecuteOpenPageWithParameter(IViewModelParameter parameter)
        {
            ShowPage(parameter);
        }

        /// <summary>
        /// These commands are assigned once in the constructor and are bound to the Execute methods
        /// and navigation methods in this file.
        /// </summary>
        public ICommand Back { get; }

        public ICommand CloseApp { get; }

        public ICommand HideModalPage { get; }

        public ICommand Home { get; }

        public ICommand OpenPage { get; }

        public ICommand OpenPageWithParameter { get; }

        public ICommand OpenUrl { get; }

        public ICommand ShowModalPage { get; }

        public ICommand ShowModalPageWithParameter { get; }

        #endregion Commands

        #region IMainWindow

        public IProgress<double> OpenLoadingPage()
        {

            // The frame and resources belong to the window's dispatcher, so the work is queued
            // there. Wait then blocks until the lambda has run and its ProgressViewModel can be
            // returned.
            var operation = Dispatcher.BeginInvoke(new Func<IProgress<double>>(() =>
            {
                var loadingPage = (string) Resources["FENTEVIA.Keys.LoadingPage"];
                var uri = (Uri) Resources[loadingPage];
                var progress = new ProgressViewModel();

                // The progress object only becomes the page's DataContext once the frame has
                // finished loading the page. The handler removes itself, so it runs for this one
                // navigation.
                void ViewLoadComplete(object sender, NavigationEventArgs e)
                {
                    if (e.Content is Page page)
                    {
                        page.DataContext = progress;
                    }

                    ViewFrame.LoadCompleted -= ViewLoadComplete;
                }

                ViewFrame.LoadCompleted += ViewLoadComplete;
                ViewFrame.Navigate(uri);

                return progress;
            }));

            operation.Wait();
            return (IProgress<double>) operation.Result;
        }

        public void ShowPage(Uri uri)
        {
            _navigation.GoTo(uri, null);
        }

        public void ShowPage(IViewModelParameter viewModelParameter)
        {
            // A null parameter or a blank ViewUriKey is logged and dropped before any resource
            // lookup.
            if (IsInvalidParameter(viewModelParameter))
            {
                Logger.Warn("Reicived invalid parameter. Ignoring.");
                return;
            }

            // On success the parameter travels with the Uri to _navigation; on failure only an
            // error is logged and the current page stays.
            GetUri(viewModelParameter.ViewUriKey)
                .Match(
                    uri =>
                    {
                        _navigation.GoTo(uri, viewModelParameter);
                    },
                    err =>
                    {
                        Logger.Error("Error on request open page with parameter:\n" + err);
                    });
        }

        private static bool IsInvalidParameter(IViewModelParameter viewModelParameter)
        {
            return string.IsNullOrWhiteSpace(viewModelParameter?.ViewUriKey);
        }

        /// <summary>
        /// Uses two lookups: viewUriKey names a string resource, and that string names the Uri
        /// resource. For example, key "A" holding "B", where Resources["B"] is a Uri, yields that
        /// Uri. The first lookup runs inside Result and the second inside Map, and ShowPage logs
        /// any error that comes out.
        /// </summary>
        private IResult<Uri> GetUri(string viewUriKey)
        {
            return Result(() => (string) Resources[viewUriKey])
                .Map(key => (Uri) Resources[key]);
        }

        public void ShowPageModal(IViewModelParameter viewModelParameter)
        {
            // As in ShowPage, a null parameter or a blank key is logged and ignored.
            if (IsInvalidParameter(viewModelParameter))
            {
                Logger.Warn("Reicived invalid parameter. Ignoring.");
                return;
            }

            // The parameter is stored before the Uri is checked, so it stays stored even when the
            // page is not found.
            _lastParameter = Some(viewModelParameter);

            var uri = GetUri(viewModelParameter.ViewUriKey)
                .OkOr(null);

            if (uri is null)
            {
                Logger.Error($"Page not found!({viewModelParameter.ViewUriKey})");
                return;
            }

            void BeginInvokeAction()
            {
                ModalPagesFrame.Navigate(uri);
                IsShowModalPage = true;
            }

            // Called on the UI thread, the navigation runs at once; from another thread it is
            // queued on the dispatcher without waiting.
            if (CheckAccess())
            {
                BeginInvokeAction();
            }
            else
            {
                Dispatcher.BeginInvoke(new Action(BeginInvokeAction));
            }
        }

        /// <summary>
        /// Forwards to the private Uri overload, which clears _lastParameter, so a page opened this
        /// way gets no activation parameter.
        /// </summary>
        void IMainWindow.ShowPageModal(Uri page)
        {
            ShowPageModal(page);
        }

        public void ShowPreviousPage()
        {
            _navigation.GoBack();
        }

        public void ShowRootPage()
        {
            _navigation.GoHome();
        }

        /// <summary>
        /// When no parameter is stored, the view model is left unchanged.
        /// </summary>
        private void ApplyParameterToViewModel(IViewModel viewModel)
        {
            _lastParameter
                .Match(
                    viewModel.ApplyActivationParameter,
                    () => { });
        }

        #endregion IMainWindow

        #region ICommandContext

        /// <summary>
        /// Resolves the key in two steps like GetUri; a null key, or a key that does not lead to a
        /// Uri, hides nothing.
        /// </summary>
        private void ExecuteHideModalPage(string key)
        {
            if (key is null)
            {
                return;
            }

            var resourceValue = Resources[key] as string ?? "none";
            if (Resources[resourceValue] is Uri uri)
            {
                HidePageModal(uri);
            }
        }

        private void ExecuteOpenUrl(string keyUrl)
        {
            // Only a string resource is passed to Process.Start; a missing key or a value of
            // another type does nothing.
            if (Resources[keyUrl] is string navigateTo)
            {
                Process.Start(navigateTo);
            }
        }

        private void ExecuteShowModalPage(string key)
        {
            if (key is null)
            {
                return;
            }

            var resourceValue = Resources[key] as string ?? "none";
            if (Resources[resourceValue] is Uri uri)
            {
                ShowPageModal(uri);
            }
        }

        /// <summary>
        /// Unlike the modal commands, this uses one lookup: the key itself must map straight to a
        /// Uri.
        /// </summary>
        private void ExecuteShowPage(string pageUriKey)
        {
            Logger.Info($"Request open page {pageUriKey}");

            if (Resources[pageUriKey] is Uri uri)
            {
                ShowPage(uri);
            }
        }

        private void HidePageModal(Uri uri)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // The page is hidden only if it is the one the frame shows. Only the file names
                // are compared, ignoring case, so "Pages/Settings.xaml" and
                // "/x;component/Pages/settings.xaml" match.
                if (ModalPagesFrame.Source != null
                    && Path.GetFileName(ModalPagesFrame.Source.OriginalString)
                    .Equals(Path.GetFileName(uri.OriginalString),
                        StringComparison.InvariantCultureIgnoreCase))
                {
                    // Navigating to an empty PageFunction clears the frame. The navigation
                    // completes later, so the back entry is removed then: that keeps the hidden
                    // page out of the journal.
                    void RemoveHiddenPageEntry(object sender, NavigationEventArgs e)
                    {
                        ModalPagesFrame.LoadCompleted -= RemoveHiddenPageEntry;
                        ModalPagesFrame.NavigationService.RemoveBackEntry();
                    }

                    ModalPagesFrame.LoadCompleted += RemoveHiddenPageEntry;
                    ModalPagesFrame.Navigate(new PageFunction<object>());
                    IsShowModalPage = false;
                }
            }));
        }

        /// <summary>
        /// The handlers are removed before they are added, so a page loaded again keeps one pair.
        /// </summary>
        private void Localize(Page page)
        {
            page.Loaded -= RegisterPage;
            page.Unloaded -= UnregisterPage;
            page.Loaded += RegisterPage;
            page.Unloaded += UnregisterPage;
        }

        /// <summary>
        /// The cast holds because Localize attaches this handler only to Page instances.
        /// </summary>
        private void RegisterPage(object sender, RoutedEventArgs e) => _localizationContext.Register((Page) sender);

        private void UnregisterPage(object sender, RoutedEventArgs e) => _localizationContext.Unregister((Page) sender);

        private void OnModalPageLoaded(object sender, NavigationEventArgs e)
        {
            if (e.Content is FENTEVIAPageBase page)
            {
                page.CommandContext = this;
            }

            if (e.Content is Page p)
            {
                // Without ViewKey metadata the method returns early: the page gets no view model,
                // no parameter and no localization handlers.
                var viewKey = AttachedMeta.GetMetaData(p).TryGetValue("ViewKey", out var v) ? v : null;
                if (viewKey is null)
                {
                    return;
                }

                // The stored parameter is applied before the view model becomes the DataContext,
                // so bindings first see it already activated.
                _connector
                    .GetViewModel(viewKey)
                    .Do(ApplyParameterToViewModel)
                    .Match(viewModel => { p.DataContext = viewModel; },
                        () => { });

                Localize(p);
            }
        }

        private void OnViewLoaded(object sender, NavigationEventArgs e)
        {

            if (e.Content is FENTEVIAPageBase page)
            {
                page.CommandContext = this;
            }

            // Each flag comes from whether a metadata key is present. A page with "HideTopMenu"
            // sets ShowTopMenu to false, and a page with no keys shows navigation and the top menu
            // and clears IsLoadingPageShown.
            if (e.Content is Page p)
            {
                var attachedData = AttachedMeta.GetMetaData(p);
                ShowNavigation = !attachedData.ContainsKey("HideNavigation");
                ShowTopMenu = !attachedData.ContainsKey("HideTopMenu");
                IsLoadingPageShown = attachedData.ContainsKey("LoadingPage");
                Localize(p);
            }
        }

        private void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            Logger.Info("MainWindow loaded.");
            // Runs once the window has loaded, which is when _fullScreenSwitcher can act on the
            // window.
            _fullScreenSwitcher.LoadFromRegestry();
        }

        private void ShowPageModal(Uri uri)
        {
            // Cleared here so that OnModalPageLoaded does not apply a parameter left by an earlier
            // modal request.
            _lastParameter = None<IViewModelParameter>();
            Dispatcher.BeginInvoke(new Action(() =>
            {
                ModalPagesFrame.Navigate(uri);
                IsShowModalPage = true;
            }));
        }

        #endregion ICommandContext

    }
}
