using System;

namespace FENROREX.FENTEVIA.Domain.UiNavigation
{
    /// <summary>
    /// Shows pages by Uri and goes back; RootUri gives the root page.
    /// </summary>
    public interface INavigationHelper
    {     
        bool IsRootPage(Uri pageUri);
        Uri RootUri { get; }
        void ShowPage(Uri pageUri);
        void GoBack();
    }
}
