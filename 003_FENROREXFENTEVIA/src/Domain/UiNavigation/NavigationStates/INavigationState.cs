using System;
using System.Windows.Navigation;
using FENROREX.FENTEVIA.Model.View;

namespace FENROREX.FENTEVIA.Domain.UiNavigation.NavigationStates
{
    /// <summary>
    /// One navigation mode. Each implementation decides what to do and which state follows.
    /// </summary>
    public interface INavigationState
    {
        void GoTo(Uri pageUri, IViewModelParameter parameter);
        void OnPageLoaded(NavigationEventArgs e);
        void GoHome();
        void GoBack();
    }
}
