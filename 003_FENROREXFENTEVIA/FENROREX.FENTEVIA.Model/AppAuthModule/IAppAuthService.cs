using FENROREX.AppAuth;
using FENROREX.AppAuthModule.Information;
using Reactive.Bindings;

namespace FENROREX.AppAuthModule
{
    /// <summary>
    /// The licence as the engine last answered it, and the key check of the licence panel.
    /// </summary>
    public interface IAppAuthService : IPlanFeaturesProvider
    {
        IReadOnlyReactiveProperty<ILicenseInfo> Current { get; }

        /// <summary>
        /// Hands the key to the engine; Current changes only when the engine accepts it.
        /// </summary>
        LicenseCheckResult CheckLicenseKey(string licenseKey);
    }
}
