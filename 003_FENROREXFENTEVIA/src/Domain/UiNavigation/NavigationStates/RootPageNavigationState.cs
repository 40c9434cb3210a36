/*
 * Navigation state for the root page, where history is empty. GoTo ignores requests for the root
 * itself and otherwise switches to a go-to state without storing the root in History. GoBack
 * simply goes home. Loaded pages get the view model named by their ViewKey metadata, with no
 * activation parameter applied.
 */
using FENROREX.FENTEVIA.Model.View;
using FENROREX.Toolkit.Wpf.Attached;
using NLog;
using System;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace FENROREX.FENTEVIA.Domain.UiNavigation.NavigationStates
{
    public class RootPageNavigationState : INavigationState
    {
        private static readonly Logger Logger = LogManager.GetLogger("PageNavigation");
        private readonly INavigationSharedData _sharedData;

        public RootPageNavigationState(INavigationSharedData sharedData)
        {
            _sharedData = sharedData;
        }

        public void GoTo(Uri pageUri, IViewModelParameter parameter)
        {
            if (_sharedData.Helper.IsRootPage(pageUri)) return;
            _sharedData.CurrentState = new GoToPageNavigationState(_sharedData, parameter);
            _sharedData.Helper.ShowPage(pageUri);
        }

        public void OnPageLoaded(NavigationEventArgs e)
        {
            Logger.Info($"Page loaded in Root navigation state: {e.Uri}");
            if (!(e.Content is Page page)) return;
            var viewKey = page.GetMetaData().TryGetValue("ViewKey", out var value) ? value : null;
            if (viewKey is null) return;
            // Nothing is assigned when no view model is found for the key.
            _sharedData.ModelViewConnector.GetViewModel(viewKey).Match(
                viewModel => page.DataContext = viewModel,
                () => { });

                
        }

        public void GoHome()
        {
            // Even when already at home, this clears history, installs a new root state and shows
            // RootUri again.
            _sharedData.History.ResetHistory();
            _sharedData.CurrentState = new RootPageNavigationState(_sharedData);
            _sharedData.Helper.ShowPage(_sharedData.Helper.RootUri);
        }


        public void GoBack()
        {
            GoHome();
        }
    }
}
