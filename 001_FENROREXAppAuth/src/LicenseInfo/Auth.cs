/*
 * Copies a native license key and activation id into the managed Auth. The parameterless
 * constructor gives an empty key and id 0 for the default license record, and Dispose on the
 * extern form frees only the key string.
 */
using System;
using System.Runtime.InteropServices;

namespace FENROREX.AppAuth.LicenseInfo {
    [StructLayout(LayoutKind.Sequential)]
    internal struct ExternAuth : IDisposable {
        public ExternString Key;
        public uint         ActivationId;

        public void Dispose() {
            Key.Dispose();
        }

        public IAuth ToAuth() {
            return new Auth(this);
        }
    }
    
    internal class Auth : IAuth {
        public Auth() {
            Key          = string.Empty;
            ActivationId = 0;
        }
        
        public Auth(ExternAuth externAuth) {
            Key = externAuth.Key.GetString();
            ActivationId = externAuth.ActivationId;
        }

        public string Key { get; }

        public uint ActivationId { get; }
    }
}
