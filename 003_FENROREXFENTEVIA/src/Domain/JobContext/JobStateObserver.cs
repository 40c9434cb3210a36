/*
 * Sends the UI back to the root page whenever the current container changes or the user logs out,
 * unless a context reset is in progress. Notifications are moved onto the dispatcher before
 * navigating. Navigation is attached later through SetNavigation, and until then these triggers do
 * nothing.
 */
using FENROREX.FENTEVIA.Domain.UiNavigation;
using FENROREX.FENTEVIA.Model.Domain.AppDomain;
using FENROREX.FENTEVIA.Model.Domain.Interfaces;
using FENROREX.FENTEVIA.Model.Job;
using FENROREX.Toolkit.Wpf.Toolkit;
using System;
using System.Reactive.Linq;

namespace FENROREX.FENTEVIA.Domain.JobContext
{
    internal class JobStateObserver : IJobStateObserver
    {
        private PageNavigation _navigation;

        public JobStateObserver(IJobContext context, IContextReseterObserver reseter)
        {
           
            // Skip(1) ignores the first value, so only a later switch to logged-out counts.
            var loginChanged = context.UserContext.IsLoggedIn.Skip(1).Where(isLoggedIn => !isLoggedIn).AsUnitObservable();

            context.ContainerContext.CurrentContainer.Skip(1).AsUnitObservable()
              .Merge(loginChanged).ObserveOnDispatcher().Where(_ => !reseter.AtUpdateProcess)
              .Subscribe(_ => { NavigateToRootPage(); });
           

        }

        private void NavigateToRootPage()
        {
            _navigation?.GoHome();
        }

        public void SetNavigation(PageNavigation navigation)
        {
            _navigation = navigation;
        }
    }
}
