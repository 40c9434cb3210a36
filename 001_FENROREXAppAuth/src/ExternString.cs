/*
 * Native string handle made of a byte length, a pointer and the native callback that frees it.
 * GetString copies the text out, and Dispose hands the pointer back to the native side once.
 */
using System;
using System.Runtime.InteropServices;

namespace FENROREX.AppAuth {
    public struct ExternString : IDisposable {
        private int _length;
        private IntPtr _ptr;
        private DisposeStringCallback _disposeCallback;

        public string GetString() {
            if (_length == 0 || _ptr == IntPtr.Zero)
                return string.Empty;
            
            // Reads exactly _length ANSI bytes, so the native text needs no terminator.
            return Marshal.PtrToStringAnsi(_ptr, _length);
        }

        public void Dispose() {
            var p = _ptr;

            if (_ptr == IntPtr.Zero)
                return;

            // Zeroed before the callback, so a repeated Dispose on this copy returns early and
            // frees nothing twice.
            _ptr = IntPtr.Zero;

            _disposeCallback?.Invoke(p);
        }
        
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void DisposeStringCallback(IntPtr ptr);
    }
}
