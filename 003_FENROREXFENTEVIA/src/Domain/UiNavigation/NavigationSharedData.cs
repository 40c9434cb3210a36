/*
 * Holds the frame, history, helper, connector and current state that all navigation states share.
 * States move navigation on by replacing CurrentState, which starts as an initial-page state bound
 * to this same object.
 */
using System;
using System.Windows.Controls;
using FENROREX.FENTEVIA.Domain.UiNavigation.NavigationStates;
using FENROREX.Toolkit.Wpf.Toolkit;

namespace FENROREX.FENTEVIA.Domain.UiNavigation
{
    public class NavigationSharedData : INavigationSharedData
    {
        public NavigationSharedData(Frame frame, IViewViewModelConnector connector, Uri rootUri)
        {
            MainFrame = frame;
            History = new UiHistory();
            // The helper's page history is kept apart from UiHistory's state stack.
            Helper = new NavigationHelper(frame, rootUri);
            ModelViewConnector = connector;
            CurrentState = new InitialPageNavigationState(this);
        }

        public Frame MainFrame { get; }
        public UiHistory History { get; }
        public INavigationState CurrentState { get; set; }
        public INavigationHelper Helper { get; }
        public IViewViewModelConnector ModelViewConnector { get; }
    }
}
