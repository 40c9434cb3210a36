/*
 * Declares the public licensing API and its result codes, and implements it with AppAuthService,
 * which forwards each call to a native ServiceInterface function table. License checks turn native
 * data into LicenseData. CheckLicense always stores the result in Current, while CheckLicenseKey
 * stores it only when the key is accepted.
 */
using System;
using FENROREX.AppAuth.AuthInfo;
using FENROREX.AppAuth.Crypt;
using FENROREX.AppAuth.LicenseInfo;

namespace FENROREX.AppAuth {
    public interface IAuthService : IApiUrlProvider, ICryptServiceProvider {
        LicenseCheckResult CheckLicense();
        LicenseCheckResult CheckLicenseKey(string licenseKey);
        AuthServiceState   ServiceState { get; }
        IAuthInfo          GetAuthInfo();
        ILicenseData       Current      { get; }
    }

    public interface IApiUrlProvider {
        string GetApiUrl();
    }

    public interface ICryptServiceProvider {
        ICryptService Get();
    }

    /// <summary>
    /// Values are cast straight from the native state number, 0 Undefined through 3 Valid, so the
    /// numbering must stay.
    /// </summary>
    public enum AuthServiceState {
        Undefined = 0,
        Invalid,
        ValidLocally,
        Valid
    }

    /// <summary>
    /// Native check results are cast to this enum, so the numbering must stay: -1 UnknownError, 0
    /// NoLicenseKey, up to 6 KeyAccepted and 7 ActivationBlocked.
    /// </summary>
    public enum LicenseCheckResult {
        UnknownError = -1,
        NoLicenseKey,
        ConnectionError,
        InvalidKey,
        KeyExpired,
        ActivationLimitReached,
        KeySuspended,
        KeyAccepted,
        ActivationBlocked
    }

    internal class AppAuthService : IAuthService, IDisposable {
        /// <summary>
        /// Not readonly, so Dispose, which zeroes the struct's pointer, acts on this stored copy
        /// rather than on a defensive copy.
        /// </summary>
        private ServiceInterface _service;
        /// <summary>
        /// Holds the log delegate for the service's lifetime; a delegate handed to native code may
        /// be collected once no managed reference to it remains.
        /// </summary>
        private readonly LogCallback _logCallback;

        public AppAuthService(ref ServiceInterface service, LogCallback logCallback) {
            _service = service; 
            _logCallback = logCallback;
        }
        
        public LicenseCheckResult CheckLicense() {
            var code = _service.PerformCheck(out var data);
            // Current is replaced whatever the code, including failure codes.
            Current = data;
            return code;
        }

        public LicenseCheckResult CheckLicenseKey(string licenseKey) {
            var code = _service.PerformCheckLicenseKey(licenseKey, out var data);
            if (code == LicenseCheckResult.KeyAccepted) {
                Current = data;
            }
            return code;
        }

        /// <summary>
        /// Starts as an empty record whose plan features report demo mode until a check runs.
        /// </summary>
        public ILicenseData Current { get; private set; } = new LicenseData();

        public AuthServiceState ServiceState => _service.GetServiceState();

        public IAuthInfo GetAuthInfo() {
            return _service.GetAuthInfo();
        }

        public string GetApiUrl() {
            return _service.GetApiBaseUrl();
        }

        public ICryptService Get() {
            return _service.GetCryptService();
        }

        public void Dispose() {
            _service.Dispose();
        }
    }
}
