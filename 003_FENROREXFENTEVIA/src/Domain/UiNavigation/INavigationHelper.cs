/*
 * Page-level navigation for a frame: root detection, showing pages and going back.
 */
using System;

namespace FENROREX.FENTEVIA.Domain.UiNavigation
{
    public interface INavigationHelper
    {
        bool IsRootPage(Uri pageUri);
        Uri RootUri { get; }
        void ShowPage(Uri pageUri);

        void GoBack();
    }
}
