/*
 * Wraps the native auth service's function table. Every call first checks that the service pointer
 * is set, lets the native side fill an extern struct passed by reference, copies the result into
 * managed objects, then disposes the extern struct to free its native strings. The copy must come
 * before the dispose. A function slot left null gives a fallback instead of a call: UnknownError
 * for checks, Undefined for state, an empty string for the URL, and an empty auth record or crypt
 * interface.
 */
using System;
using System.Runtime.InteropServices;
using FENROREX.AppAuth.AuthInfo;
using FENROREX.AppAuth.Crypt;
using FENROREX.AppAuth.LicenseInfo;

namespace FENROREX.AppAuth {
    /// <summary>
    /// Field order matches the table the native spawn call fills, since struct layout is sequential
    /// by default.
    /// </summary>
    internal struct ServiceInterface : IDisposable {
        private IntPtr                  _service;
        private PerformCheckDelegate    _performCheck;
        /// <summary>
        /// Takes the key as a raw ANSI pointer, matching how PerformCheckLicenseKey passes it.
        /// </summary>
        private PerformCheckLicensKeyDelegatePtr   _performCheckLicenseKey;
        private GetAuthInfoDelegate     _getAuthInfo;
        private GetApiBaseUrlDelegate   _getApiBaseUrl;
        private GetCryptServiceDelegate _getCryptService;
        private GerServiceStateDelegate _getState;
        private DisposeDelegate         _dispose;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int PerformCheckDelegate(
                                                  IntPtr            ptr, 
                                                  ref ExternLicenseData licenseDataStruct);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int PerformCheckLicensKeyDelegate(
                                                           IntPtr            ptr, 
                                                           string            licenseKey, 
                                                           ref ExternLicenseData licenseDataStruct);
        
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int PerformCheckLicensKeyDelegatePtr(
                                                              IntPtr ptr,
                                                              IntPtr licenseKey,
                                                              ref ExternLicenseData licenseDataStruct);        

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void GetAuthInfoDelegate(IntPtr ptr, ref ExternAuthStateInfo authStateInfoStruct);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void GetApiBaseUrlDelegate(IntPtr ptr, ref ExternString str);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void GetCryptServiceDelegate(IntPtr ptr, ref CryptInterface cryptInterface);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate uint GerServiceStateDelegate(IntPtr ptr);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void DisposeDelegate(IntPtr ptr);

        public LicenseCheckResult PerformCheck(out ILicenseData licenseData) {
            Guard();
            var result = new ExternLicenseData();
            
            // E.g. native 6 casts to KeyAccepted, and a missing slot gives -1, UnknownError;
            // license data is converted whatever the code, and the caller chooses whether to keep
            // it.
            var r = (LicenseCheckResult)(_performCheck?.Invoke(_service, ref result) ?? (int)LicenseCheckResult.UnknownError);
            licenseData = result.ToLicenseData();
            result.Dispose();
            return r;
        }

        public LicenseCheckResult PerformCheckLicenseKey(string licenseKey, out ILicenseData licenseData) {
            Guard();
            var result = new ExternLicenseData();
            // The key is copied to unmanaged ANSI memory for the native call.
            var ptr = Marshal.StringToHGlobalAnsi(licenseKey);
            var r = (LicenseCheckResult)(_performCheckLicenseKey?.Invoke(_service, ptr, ref result) ?? (int)LicenseCheckResult.UnknownError);
            licenseData = result.ToLicenseData();
            result.Dispose();
            return r;
        }

        public IAuthInfo GetAuthInfo() {
            Guard();
            var stateInfo = new ExternAuthStateInfo();
            _getAuthInfo?.Invoke(_service, ref stateInfo);
            // Copied out before Dispose frees the native token.
            var r = stateInfo.ToAuthInfo();
            stateInfo.Dispose();
            return r;
        }

        public string GetApiBaseUrl() {
            Guard();
            var result = new ExternString();
            _getApiBaseUrl?.Invoke(_service, ref result);
            var r = result.GetString();
            result.Dispose();
            return r;
        }

        public ICryptService GetCryptService() {
            Guard();
            var result = new CryptInterface();
            _getCryptService?.Invoke(_service, ref result);
            // The crypt interface is returned undisposed; its native handle is released later
            // through CryptInterface.Dispose.
            return result;
        }

        public AuthServiceState GetServiceState() {
            Guard();

            // The native uint is cast to the enum, e.g. 2 is ValidLocally; without a slot the
            // result is 0, Undefined.
            return (AuthServiceState)(_getState?.Invoke(_service) ?? 0);
        }

        public void Dispose() {
            var p = _service;

            if (_service == IntPtr.Zero)
                return;

            // Zeroed before the native dispose, so later calls hit Guard and throw
            // ObjectDisposedException.
            _service = IntPtr.Zero;

            _dispose?.Invoke(p);
        }

        private void Guard() {
            if (_service == IntPtr.Zero)
                throw new ObjectDisposedException("Auth service already disposed!");
        }
    }
}
