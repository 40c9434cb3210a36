/*
 * Actions a navigation state offers: open a page URI with a view-model parameter, react to a
 * loaded page, go home, and go back.
 */
using System;
using System.Windows.Navigation;
using FENROREX.FENTEVIA.Model.View;

namespace FENROREX.FENTEVIA.Domain.UiNavigation
{
    public interface INavigationState
    {
        void GoTo(Uri pageUri, IViewModelParameter parameter);

        void OnPageLoaded(NavigationEventArgs navigationEventArgs);

        void GoHome();

        void GoBack();
    }
}
