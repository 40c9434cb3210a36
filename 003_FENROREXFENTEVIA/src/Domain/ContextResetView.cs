/*
 * Shows a loading page while a context reset runs, but only for resets that begin while the app
 * state reports ready. Each reset's progress stream is scaled to a percentage and fed to the
 * page's reporter. The root page comes back when the stream completes.
 */
using System;
using System.Reactive.Linq;
using FENROREX.FENTEVIA.Model.Domain.AppDomain;
using FENROREX.FENTEVIA.ViewModel.Windows;

namespace FENROREX.FENTEVIA.Domain
{
    public class ContextResetView
    {
        private readonly IMainWindow _window;

        public ContextResetView(IMainWindow window, IContextReseterObserver reseterObserver, IAppStateProvider appState)
        {
            _window = window;
            reseterObserver.OnResetStarted
                .Where(_ => appState.IsInReadyState.Value)
                .Subscribe(ShowLoadingWindow);
        }

        private void ShowLoadingWindow(IObservable<float> progress)
        {
            var reporter = _window.OpenLoadingPage();
            progress
                .Select(p => p * 100)
                .Do(current => reporter.Report(current))
                .Subscribe(_ => { }, () => _window.ShowRootPage());
        }
    }
}
