using System;
using System.Runtime.InteropServices;

namespace FENROREX.AppAuth.Crypt {
    /// <summary>
    /// Filled in by the native engine through GetCryptService; the fields are laid out to match the
    /// engine's function table, so their order must not change.
    /// </summary>
    internal struct CryptInterface : IDisposable, ICryptService {
        private IntPtr _service;
        private ProcessBufferDelegate _encrypt;
        private ProcessBufferDelegate _decrypt;
        private DisposeDelegate _dispose;

        /// <summary>
        /// Clears the handle before calling the engine's dispose, so a second Dispose returns
        /// early. Being a struct, each copy keeps its own handle.
        /// </summary>
        public void Dispose() {
            if (_service == IntPtr.Zero)
                return;

            var ptr = _service;
            _service = IntPtr.Zero;
            _dispose(ptr);
        }

        /// <summary>
        /// Copies the input into unmanaged memory, lets the engine fill an ExternBuffer, frees the
        /// input copy, then copies the result back and hands the native buffer to the engine's
        /// dispose callback.
        /// </summary>
        public byte[] Encrypt(byte[] buffer) {
            Guard();
            var d = new ExternBuffer();
            var inPtr = Marshal.AllocHGlobal(buffer.Length);
            Marshal.Copy(buffer, 0, inPtr, buffer.Length);
            // If the engine gave no encrypt callback, d stays empty and an empty array comes back.
            _encrypt?.Invoke(_service, inPtr, buffer.Length, ref d);
            Marshal.FreeHGlobal(inPtr);
            var output = d.GetBuffer();
            d.Dispose();
            return output;
        }

        /// <summary>
        /// Same steps as Encrypt, using the engine's decrypt callback.
        /// </summary>
        public byte[] Decrypt(byte[] buffer) {
            Guard();
            var d = new ExternBuffer();
            var inPtr = Marshal.AllocHGlobal(buffer.Length);
            Marshal.Copy(buffer, 0, inPtr, buffer.Length);
            _decrypt?.Invoke(_service, inPtr, buffer.Length, ref d);
            Marshal.FreeHGlobal(inPtr);
            var output = d.GetBuffer();
            d.Dispose();
            return output;
        }

        private void Guard() {
            if (_service == IntPtr.Zero)
                throw new ObjectDisposedException("CryptService already disposed!");
        }

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void ProcessBufferDelegate(IntPtr ptr, IntPtr source, int len, ref ExternBuffer dst);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void DisposeDelegate(IntPtr ptr);
    }

    /// <summary>
    /// A byte block owned by the engine: its length, pointer and release callback are written by
    /// native code.
    /// </summary>
    internal struct ExternBuffer : IDisposable {
        private int _length;
        private IntPtr _arrayPtr;
        private DisposeBufferDelegate _dispose;
        private bool _isDisposed;

        /// <summary>
        /// Guarded by a flag so the native release callback runs at most once per copy.
        /// </summary>
        public void Dispose() {
            if (_isDisposed)
                return;

            _isDisposed = true;
            _dispose?.Invoke(_arrayPtr, _length);
        }

        /// <summary>
        /// A null pointer or zero length gives an empty array, never null.
        /// </summary>
        public byte[] GetBuffer() {
            if (_arrayPtr == IntPtr.Zero || _length == 0)
                return new byte[0];

            var output = new byte[_length];
            Marshal.Copy(_arrayPtr, output, 0, _length);
            return output;
        }

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void DisposeBufferDelegate(IntPtr ptr, int len);
    }
}
