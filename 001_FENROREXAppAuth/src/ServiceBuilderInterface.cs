/*
 * Configures and creates the native auth service through a fluent builder. Create builds an empty
 * struct, and a wrapper call chosen by process bitness fills its native builder pointer and
 * function slots, optionally wiring in a log callback. Each setter marshals its strings to ANSI
 * unmanaged memory and passes the pointers to the matching native slot. Spawn asks the native
 * builder to fill a ServiceInterface, wraps it in AppAuthService and then disposes the builder
 * pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace FENROREX.AppAuth {
    /// <summary>
    /// Each setter returns a builder so calls chain; Spawn ends the chain.
    /// </summary>
    public interface IServiceBuilder {
        IServiceBuilder SetApiPathKeys(string apiPathKey, string billingPathKey);
        IServiceBuilder SetAppId(uint appId, string appStrId);
        IServiceBuilder SetAppVersion(string appVersion);
        IServiceBuilder SetCacheFolder(string cacheFolderPath);
        IServiceBuilder SetComputerIdentity(string computerId, string computerName);
        IServiceBuilder SetUserAgent(string userAgent);
        IAuthService Spawn();
        IServiceBuilder TurnOffAppAuth();
        IServiceBuilder TurnOffServerChecks();
    }

    internal struct ServiceBuilderInterface : IDisposable, IServiceBuilder {
        /// <summary>
        /// C# structs default to sequential layout, so this field order is what the native wrapper
        /// fills and must not change.
        /// </summary>
        private IntPtr                        _serviceBuilder;
        private PtrUInt32PtrParameterDelegate _setAppId;
        private PtrPtrParameterDelegate       _setCacheFolder;
        private PtrPtrPtrParameterDelegate    _setApiPathKeys;
        private PtrPtrParameterDelegate       _setAppVersion;
        private PtrPtrParameterDelegate       _setUserAgent;
        private PtrPtrPtrParameterDelegate    _setComputerIdentity;
        private OnlyPtrParameterDelegate      _turnOffServerChecks;
        private OnlyPtrParameterDelegate      _turnOffAppAuth;
        private SpawnDelegate                 _spawn;
        private OnlyPtrParameterDelegate      _dispose;
        /// <summary>
        /// Stored so the log delegate stays referenced and can be passed on to the spawned service.
        /// </summary>
        private LogCallback                   _logCallback;

        /// <summary>
        /// A null callback leaves no LogCallback, and the wrapper overload without one is used.
        /// </summary>
        internal static IServiceBuilder Create(Action<int, string> callback) {
            var builder = new ServiceBuilderInterface();
            // Wraps the Action in the cdecl LogCallback type that native code can call.
            var logCallback = callback == null ? null : new LogCallback(callback);
            builder._logCallback = logCallback;
            InitBuilder(ref builder, logCallback);
            // Returns a boxed copy of the filled struct.
            return builder;
        }

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void PtrStringParameterDelegate(
                                                          IntPtr builderPtr, 
                                                          [MarshalAs(UnmanagedType.LPStr)] string value);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void PtrStringStringParameterDelegate(
                                                                IntPtr builderPtr, 
                                                                string value, 
                                                                string value2);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void PtrUInt32StringParameterDelegate(
                                                                IntPtr builderPtr, 
                                                                uint appId, 
                                                                [MarshalAs(UnmanagedType.LPStr)] string appName);

        /// <summary>
        /// Strings reach native code through this delegate and the Ptr ones as raw
        /// StringToHGlobalAnsi pointers rather than as marshaled string parameters.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void PtrUInt32PtrParameterDelegate(IntPtr builderPtr, uint appId, IntPtr appName);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void PtrPtrPtrParameterDelegate(IntPtr builderPtr, IntPtr value, IntPtr value2);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void PtrPtrParameterDelegate(IntPtr builderPtr, IntPtr value);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void OnlyPtrParameterDelegate(IntPtr builderPtr);

        /// <summary>
        /// The native side writes the new service's pointer and function slots into the struct
        /// passed by reference.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void SpawnDelegate(
                                             IntPtr builderPtr, 
                                             [MarshalAs(UnmanagedType.Struct)] ref ServiceInterface serviceInterface);

        private static void InitBuilder(ref ServiceBuilderInterface builder, LogCallback callback) {
            // The wrapper entry points exist per bitness, so a 64-bit process must use the x64
            // one.
            if (Environment.Is64BitProcess)
                Init_x64(ref builder, callback);
            else
                Init_x32(ref builder, callback);
        }

        private static void Init_x64(ref ServiceBuilderInterface builder, LogCallback callback) {
            // The callback overload is used only when a callback exists.
            if (callback == null)
                Wrapper.CreateInterface_x64(ref builder);
            else
                Wrapper.CreateInterface_x64(ref builder, callback);
        }

        private static void Init_x32(ref ServiceBuilderInterface builder, LogCallback callback) {
            if (callback == null)
                Wrapper.CreateInterface_x32(ref builder);
            else
                Wrapper.CreateInterface_x32(ref builder, callback);
        }

        /// <summary>
        /// Returns this, which for a struct boxes a fresh copy; every copy shares the same native
        /// builder pointer.
        /// </summary>
        public IServiceBuilder SetAppId(uint appId, string appStrId) {
            Guard();
            var intPtr = Marshal.StringToHGlobalAnsi(appStrId);
            // A slot the native side left null is skipped silently, and the builder is still
            // returned.
            _setAppId?.Invoke(_serviceBuilder, appId, intPtr);
            return this;
        }

        public IServiceBuilder SetCacheFolder(string cacheFolderPath) {
            Guard();
            var intPtr = Marshal.StringToHGlobalAnsi(cacheFolderPath);
            _setCacheFolder?.Invoke(_serviceBuilder, intPtr);
            return this;
        }

        /// <summary>
        /// Both keys are converted in argument order and passed together in one native call.
        /// </summary>
        public IServiceBuilder SetApiPathKeys(string apiPathKey, string billingPathKey) {
            Guard();
            var intPtr  = Marshal.StringToHGlobalAnsi(apiPathKey);
            var intPtr2 = Marshal.StringToHGlobalAnsi(billingPathKey);
            _setApiPathKeys?.Invoke(_serviceBuilder, intPtr, intPtr2);
            return this;
        }

        public IServiceBuilder SetAppVersion(string appVersion) {
            Guard();
            var intPtr = Marshal.StringToHGlobalAnsi(appVersion);
            _setAppVersion?.Invoke(_serviceBuilder, intPtr);
            return this;
        }

        public IServiceBuilder SetUserAgent(string userAgent) {
            Guard();
            var intPtr = Marshal.StringToHGlobalAnsi(userAgent);
            _setUserAgent?.Invoke(_serviceBuilder, intPtr);
            return this;
        }

        public IServiceBuilder SetComputerIdentity(string computerId, string computerName) {
            Guard();
            var intPtr  = Marshal.StringToHGlobalAnsi(computerId);
            var intPtr2 = Marshal.StringToHGlobalAnsi(computerName);
            _setComputerIdentity?.Invoke(_serviceBuilder, intPtr, intPtr2);
            return this;
        }

        public IServiceBuilder TurnOffServerChecks() {
            Guard();
            _turnOffServerChecks?.Invoke(_serviceBuilder);
            return this;
        }

        public IServiceBuilder TurnOffAppAuth() {
            Guard();
            _turnOffAppAuth?.Invoke(_serviceBuilder);
            return this;
        }

        public IAuthService Spawn() {
            Guard();
            var p = new ServiceInterface();
            // Without a spawn slot the ServiceInterface stays empty, so each of its methods throws
            // ObjectDisposedException.
            _spawn?.Invoke(_serviceBuilder, ref p);
            // AppAuthService keeps its own copy of the struct.
            var service = new AppAuthService(ref p, _logCallback);
            // Releases the native builder after spawning, so this copy cannot configure or spawn
            // again.
            Dispose();
            return service;
        }

        /// <summary>
        /// Every public method starts here, so once Dispose or Spawn has zeroed the pointer each of
        /// them throws.
        /// </summary>
        private void Guard() {
            if (_serviceBuilder == IntPtr.Zero) {
                throw new ObjectDisposedException("This object already disposed!");
            }
        }

        public void Dispose() {
            // The pointer is read and zeroed before the native dispose call, so a second Dispose
            // on this copy returns early.
            var p = _serviceBuilder;
            if (_serviceBuilder == IntPtr.Zero)
                return;
            _serviceBuilder = IntPtr.Zero;
            _dispose?.Invoke(p);
        }
    }
}
