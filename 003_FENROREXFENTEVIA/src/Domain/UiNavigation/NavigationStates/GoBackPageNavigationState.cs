/*
 * Navigation state used after a back step: it handles the page that loads next and picks the state
 * for each further request. On load it attaches the view model named by the page's ViewKey
 * metadata. It then restores the page's saved state from the shared history.
 */
using System;
using System.Windows.Controls;
using System.Windows.Navigation;
using FENROREX.FENTEVIA.Model.View;
using FENROREX.Toolkit.Wpf;
using FENROREX.Toolkit.Wpf.Attached;
using NLog;

namespace FENROREX.FENTEVIA.Domain.UiNavigation.NavigationStates
{
    public class GoBackPageNavigationState : INavigationState
    {
        private static readonly Logger Logger = LogManager.GetLogger("PageNavigation");
        private readonly INavigationSharedData _sharedData;

        public GoBackPageNavigationState(INavigationSharedData sharedData)
        {
            _sharedData = sharedData;
        }
        public void GoTo(Uri pageUri, IViewModelParameter parameter)
        {
            if (_sharedData.Helper.IsRootPage(pageUri))
            {
                GoHome();
                return;
            }
            // CurrentState is switched before ShowPage so that the next load event reaches the new
            // state.
            _sharedData.CurrentState = new GoToPageNavigationState(_sharedData, parameter);
            // The page being left is saved before the frame's content changes.
            StoreCurrentState();
            _sharedData.Helper.ShowPage(pageUri);
        }

        private void StoreCurrentState()
        {
            (_sharedData.MainFrame.Content as Page)?.Apply(_sharedData.History.StoreState);
        }

        public void OnPageLoaded(NavigationEventArgs e)
        {
            Logger.Info($"Page loaded in GoBack navigation state: {e.Uri}");
            Page page;
            // Surviving pages come back as pooled instances, so they keep their DataContext and
            // are not restored here.
            if ((page = e.Content as Page) == null || e.Content is INeedSurvive)
                return;
            var viewKey = page.GetMetaData().TryGetValue("ViewKey", out string value) ? value : null;


            // A page without a ViewKey gets neither a view model nor restored history.
            if (viewKey == null)
                return;
            _sharedData.ModelViewConnector
                .GetViewModel(viewKey)
                .Match(viewModel => page.DataContext = viewModel);
            _sharedData.History.RestoreState(page);
        }

        public void GoHome()
        {
            _sharedData.History.ResetHistory();
            _sharedData.CurrentState = new RootPageNavigationState(_sharedData);
            _sharedData.Helper.ShowPage(_sharedData.Helper.RootUri);
        }

        public void GoBack()
        {
            _sharedData.CurrentState = new GoBackPageNavigationState(_sharedData);
            _sharedData.Helper.GoBack();
        }
    }
}
