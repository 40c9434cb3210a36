/*
 * Wraps the licence engine built in the constructor and republishes its state as three reactive
 * properties: licence info, plan features and the auth session. The constructor checks the licence
 * once and fills all three. After that they change only when a key check returns KeyAccepted,
 * because Update is the one place that writes them. GetApiUrl and Dispose pass straight through to
 * the engine.
 */
using System;
using FENROREX.AppAuth;
using FENROREX.AppAuth.AuthInfo;
using FENROREX.AppAuthModule.Information;
using NLog;
using Reactive.Bindings;

namespace FENROREX.AppAuthModule
{
    /// <summary>
    /// The auth module over the licence engine: builds the engine from the settings, checks the
    /// licence at start and keeps licence, plan features and session current. The engine alone
    /// decides the licence.
    /// </summary>
    public sealed class AppAuthService : IAppAuthService, ISessionProvider, IApiUrlProvider, IDisposable
    {
        private static readonly Logger Logger = LogManager.GetLogger(nameof(AppAuthService));
        private static readonly Logger EngineLogger = LogManager.GetLogger("AppAuth.Engine");

        private readonly IAuthService _engine;
        private readonly ReactivePropertySlim<ILicenseInfo> _current = new ReactivePropertySlim<ILicenseInfo>();
        private readonly ReactivePropertySlim<IPlanFeatures> _planFeatures = new ReactivePropertySlim<IPlanFeatures>();
        /// <summary>
        /// This mode leaves out DistinctUntilChanged, so every Update raises the session again even
        /// when the engine hands back an equal value; subscribers still get the latest session at
        /// once.
        /// </summary>
        private readonly ReactivePropertySlim<IAuthInfo> _session = new ReactivePropertySlim<IAuthInfo>(mode: ReactivePropertyMode.RaiseLatestValueOnSubscribe);

        public AppAuthService(IAppAuthSettings settings)
        {
            // Every setter returns a boxed copy of the builder, so the chain ends with Spawn.
            _engine = ServiceProvider.GetAuthServiceBuilder(LogEngineMessage)
                .SetAppId(settings.AppId, settings.AppStrId)
                .SetCacheFolder(settings.CacheFolderPath)
                .SetApiPathKeys(settings.AppApiKey, settings.BillingApiKey)
                .SetAppVersion(settings.VersionString)
                .SetUserAgent(settings.AppUserAgent)
                .SetComputerIdentity($"{Environment.MachineName}/{Environment.UserName}", Environment.MachineName)
                .Spawn();

            // The check result is only logged; the following Update fills the properties whatever
            // the result was.
            Logger.Info($"Licence check: {_engine.CheckLicense()}");
            Update();
        }

        public IReadOnlyReactiveProperty<ILicenseInfo> Current => _current;

        public IReadOnlyReactiveProperty<IPlanFeatures> PlanFeatures => _planFeatures;

        public IReadOnlyReactiveProperty<IAuthInfo> Session => _session;

        public LicenseCheckResult CheckLicenseKey(string licenseKey)
        {
            var result = _engine.CheckLicenseKey(licenseKey);
            Logger.Info($"Licence key check: {result}");

            // Rejected or failed keys leave all three properties as they were.
            if (result == LicenseCheckResult.KeyAccepted)
            {
                Update();
            }

            return result;
        }

        public string GetApiUrl() => _engine.GetApiUrl();

        public void Dispose()
        {
            ((IDisposable)_engine).Dispose();
        }

        private void Update()
        {
            // Current is set first, so its subscribers run before PlanFeatures and Session hold
            // the new values.
            _current.Value = new LicenseInfo(_engine.Current);
            _planFeatures.Value = _engine.Current.PlanFeatures;
            _session.Value = _engine.GetAuthInfo();
        }

        private static void LogEngineMessage(int level, string message)
        {
            // Every engine message goes out at Info, and the engine's level survives only as a
            // prefix: level 2 with "ready" logs "[2] ready".
            EngineLogger.Info($"[{level}] {message}");
        }
    }
}
