/*
 * Navigation state that is active while a non-root page is shown; it holds the parameter that page
 * was opened with. GoTo records the outgoing page in History and installs a fresh state of this
 * kind for the next page. A request for the root page turns into GoHome, and GoBack hands over to
 * the go-back state. When a page loads, its ViewKey metadata selects a view model, which receives
 * the parameter before becoming the page's DataContext.
 */
using FantasyNet;
using FENROREX.FENTEVIA.Model.View;
using FENROREX.Toolkit.Wpf.Attached;
using NLog;
using System;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace FENROREX.FENTEVIA.Domain.UiNavigation.NavigationStates
{
    public class GoToPageNavigationState : INavigationState
    {
        private static readonly Logger Logger = LogManager.GetLogger("PageNavigation");
        private readonly INavigationSharedData _sharedData;
        private readonly IViewModelParameter _parameter;

        public GoToPageNavigationState(INavigationSharedData sharedData, IViewModelParameter parameter)
        {
            _sharedData = sharedData;
            _parameter = parameter;
        }

        public void GoTo(Uri pageUri, IViewModelParameter parameter)
        {
  
            if (_sharedData.Helper.IsRootPage(pageUri))
            {
                GoHome();
                return;
            }


            // The new state is set before ShowPage, so it is already current while the next page
            // loads.
            _sharedData.CurrentState = new GoToPageNavigationState(_sharedData, parameter);
            StoreCurrentState();
            _sharedData.Helper.ShowPage(pageUri);
        }

        private void StoreCurrentState()
        {
            // Called before ShowPage, so MainFrame still holds the outgoing page.
            if (_sharedData.MainFrame.Content is Page page)
            {
                _sharedData.History.StoreState(page);
            }
        }
        public void OnPageLoaded(NavigationEventArgs e)
        {
            Logger.Info($"Page loaded in GoTo navigation state: {e.Uri}");
            if (!(e.Content is Page page)) return;
            var viewKey = page.GetMetaData().TryGetValue("ViewKey", out string value) ? value : null;
            // Pages without a ViewKey keep whatever DataContext they already have.
            if (viewKey is null) return;
            _sharedData.ModelViewConnector.GetViewModel(viewKey)
                .Do(vm => vm.ApplyActivationParameter(_parameter))
                .Match(
                    viewModel => page.DataContext = viewModel,
                    () => { });
                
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
