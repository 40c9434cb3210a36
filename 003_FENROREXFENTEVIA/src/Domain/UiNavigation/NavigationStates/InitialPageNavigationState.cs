using FENROREX.FENTEVIA.Model.View;
using NLog;
using System;
using System.Windows.Navigation;

namespace FENROREX.FENTEVIA.Domain.UiNavigation.NavigationStates
{
    /// <summary>
    /// State before the root page is first shown. Only GoHome is valid here.
    /// </summary>
    public class InitialPageNavigationState : INavigationState
    {
        private static readonly Logger Logger = LogManager.GetLogger("PageNavigation");
        private readonly INavigationSharedData _sharedData;

        public InitialPageNavigationState(INavigationSharedData sharedData)
        {
            _sharedData = sharedData;
        }

        public void GoTo(Uri pageUri, IViewModelParameter parameter)
        {
            // The Root page is the initial page
            // and it's loaded after the startup 
            // Therefore this GoTo method has no sense in this state
            throw new NotSupportedException();
        }

        public void OnPageLoaded(NavigationEventArgs navigationEventArgs)
        {
            // Pages loaded in this state are only logged; no view model is attached.
            Logger.Info($"Page loaded in Initial navigation state: {navigationEventArgs.Uri}");
        }
        public void GoHome()
        {
            // The state is switched before ShowPage, so the root page's load is handled by
            // RootPageNavigationState.
            _sharedData.CurrentState = new RootPageNavigationState(_sharedData);
            _sharedData.Helper.ShowPage(_sharedData.Helper.RootUri);
        }

        public void GoBack()
        {
            // The Root page is the initial page
            // it's not possible to go back since there is not a previous page
            throw new NotSupportedException();
        }
    }
}
