/*
 * Shared navigation context: the WPF Frame that pages load into, the UI history, a settable
 * current navigation state, a helper, and a view–view-model connector.
 */
using System.Windows.Controls;
using FENROREX.Toolkit.Wpf.Toolkit;

namespace FENROREX.FENTEVIA.Domain.UiNavigation
{
    public interface INavigationSharedData
    {
        Frame MainFrame { get; }

        UiHistory History { get; }

        INavigationState CurrentState { get; set; }

        INavigationHelper Helper { get; }

        IViewViewModelConnector ModelViewConnector { get; }
    }
}
