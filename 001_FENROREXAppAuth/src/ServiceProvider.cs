/*
 * Public entry point: GetAuthServiceBuilder hands back a native-backed builder, wiring in an
 * optional log callback.
 */
using System;
using System.Runtime.InteropServices;

namespace FENROREX.AppAuth {
    public interface ILoggerAbstraction {
        void Log(int level, string message);
    }

    /// <summary>
    /// Native code calls this with cdecl, and the message arrives as an ANSI C string that is
    /// marshaled to a managed string before the callback runs.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl, SetLastError = false)]
    public delegate void LogCallback(int level, [MarshalAs(UnmanagedType.LPStr)] string message);

    public static class ServiceProvider {
        public static IServiceBuilder GetAuthServiceBuilder(Action<int, string> logCallback = null) {
            return ServiceBuilderInterface.Create(logCallback);
        }
    }
}
