/*
 * Drives a root button view's online, updating and authenticated indicators. The ping and
 * cache-update subscriptions start in the constructor, but their values are applied only once Bind
 * has supplied a view; earlier notifications are dropped. Bind also starts a loop that rechecks
 * the session token every 15 seconds until Dispose cancels it.
 */
using System;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using FantasyNet;
using FENROREX.AppAuthModule;
using FENROREX.FENTEVIA.Model.CacheModel;
using FENROREX.FENTEVIA.Model.Io;
using FENROREX.FENTEVIA.UserControls.Navigation;
using FENROREX.Toolkit;
using FENROREX.Toolkit.Wpf;
using NLog;
using IView = FENROREX.Toolkit.Wpf.IView;

namespace FENROREX.FENTEVIA.Domain.ServerState
{
    public sealed class ServerStateModel : IViewModel, IDisposable
    {
        private static readonly Logger Logger = LogManager.GetLogger("ServerState.Model");
        private readonly ISessionProvider _sessionProvider;
        private readonly SerialDisposable _cacheUpdate = new SerialDisposable();
        private readonly IDisposable _online;
        private Task _task;
        private readonly CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
        /// <summary>
        /// Stays None until Bind, so before then every Apply method and the token check do nothing.
        /// </summary>
        private IOption<IRootButtonView> _view = Fp.None<IRootButtonView>();

        public ServerStateModel(ISessionProvider sessionProvider, ICacheUpdateStateProvider cacheUpdateStateProvider, IPingService pingService)
        {
            _sessionProvider = sessionProvider;
            _cacheUpdate.Disposable = cacheUpdateStateProvider.UpdateState.Subscribe(ApplyCacheUpdaterState,
                err => Logger.Error(err.Message));
            _online = pingService.IsOnline.Subscribe(v =>
            {
                Logger.Info($"Now {(v ? "online" : "offline")}");
                ApplyOnlineState(v);
            });
        }

        private void ApplyOnlineState(bool value)
        {
            _view.Match(view => { view.IsOnline = value; });
        }

        private void ApplyCacheUpdaterState(CacheUpdaterState state)
        {
            // Only the Update state counts as updating; every other state clears the indicator.
            _view.Match(view => { view.IsUpdating = state == CacheUpdaterState.Update; });
        }

        public Boolean IsBound { get; set; }
        public String Key => "ServerState";

        public void Bind(IView view)
        {
            // The view is captured before the loop starts, so the loop's first check already
            // reaches it.
            _view = Fp.Some(view as IRootButtonView);
            IsBound = true;
            StartObserveServerState();
        }

        public void ApplyActivationParameter(object parameter)
        {
            
        }

        private void CheckAuthTokenValid()
        {
            _view.Match(view =>
            {
                view.IsAuthencated = _sessionProvider.Session.Value.Token.IsNotNullOrWhiteSpace();
            });
        }



        /// <summary>
        /// Checks at once, then waits 15 seconds; a cancellation during the delay ends the task
        /// with a cancellation exception rather than through the loop condition.
        /// </summary>
        private async Task ObserveServerStateTask(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                CheckAuthTokenValid();
                
                token.ThrowIfCancellationRequested();
                await Task.Delay(TimeSpan.FromSeconds(15d), token);
            }
        }

        private void StartObserveServerState()
        {
            _task = ObserveServerStateTask(_cancellationTokenSource.Token);
        }

        /// <summary>
        /// The subscriptions are disposed first so no more indicator updates arrive; cancelling
        /// then stops the token-check loop.
        /// </summary>
        public void Dispose()
        {
            _cacheUpdate.Dispose();
            _online.Dispose();
            _cancellationTokenSource.Cancel();
            _cancellationTokenSource.Dispose();
        }
    }
}
