/*
 * Tracks whether the server answers by having the scheduler send a "ping" GET request every five
 * seconds, and publishes the outcome as a reactive online flag.
 */
using System;
using System.Reactive.Linq;
using FantasyNet;
using FENROREX.FENTEVIA.Model.Io;
using FENROREX.FENTEVIA.Model.Io.WebRequests;
using FENROREX.FENTEVIA.Model.SchedulerService;
using NLog;
using Reactive.Bindings;

namespace FENROREX.FENTEVIA.Domain.ServerState
{
    public sealed class PingService : IPingService, IDisposable
    {
        private static readonly Logger Logger = LogManager.GetLogger("ServerState.Ping");
        private readonly IWebApiSystem _webApiSystem;
        /// <summary>
        /// Starts offline; DistinctUntilChanged means subscribers are notified only when the flag
        /// flips, not on every ping.
        /// </summary>
        private readonly ReactiveProperty<Boolean> _isOnline = new ReactiveProperty<bool>(false, ReactivePropertyMode.DistinctUntilChanged);


        private class PingResponse
        {
            
        }
        public PingService(IWebApiSystem webApiSystem, ISchedulerService scheduler)
        {
            _webApiSystem = webApiSystem;
            scheduler.ScheduleEvery(TimeSpan.FromSeconds(5d), _ => PingServer());
        }

        public IReadOnlyReactiveProperty<Boolean> IsOnline => _isOnline;

        private void PingServer()
        {
            try
            {
                // The request is waited on synchronously, and its outcome becomes an IResult that
                // ApplyPingResult maps onto the online flag.
                var result =
                    Fp.Result(() => Fp.Unwrap(_webApiSystem.GetRequest<PingResponse>("ping").Wait()));
                ApplyPingResult(result);
            }
            catch (Exception e)
            {
                Logger.Debug(e.Message);
            }
        }

        private void ApplyPingResult(IResult<PingResponse> result)
        {
            result.Match(r => _isOnline.Value = true, err => _isOnline.Value = false);
        }

        public void Dispose()
        {
            _isOnline.Dispose();
        }

    }
}
