/*
 * Entry point for page navigation that forwards each request, and every frame load event, to
 * whichever state is current in the shared data at that moment. Because states replace
 * CurrentState themselves, the same call can behave differently after each navigation.
 */
using System;
using System.Windows.Navigation;
using FENROREX.FENTEVIA.Domain.UiNavigation.NavigationStates;
using FENROREX.FENTEVIA.Model.View;

namespace FENROREX.FENTEVIA.Domain.UiNavigation
{
    public class PageNavigation
    {
        private readonly INavigationSharedData _sharedData;

        public PageNavigation(INavigationSharedData sharedData)
        {
            _sharedData = sharedData;
            _sharedData.MainFrame.LoadCompleted += OnPageLoaded;
        }

        private void OnPageLoaded(object sender, NavigationEventArgs e)
        {
            _sharedData.CurrentState.OnPageLoaded(e);
        }

        public void GoHome()
        {
            _sharedData.CurrentState.GoHome();
        }

        public void GoBack()
        {
            _sharedData.CurrentState.GoBack();
        }

        public void GoTo(Uri pageUri, IViewModelParameter parameter)
        {
            _sharedData.CurrentState.GoTo(pageUri, parameter);
        }
    }
}
