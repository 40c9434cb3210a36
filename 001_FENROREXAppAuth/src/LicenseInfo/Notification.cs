/*
 * Carries a license notice from native code, made of a show flag, a repeat interval in seconds and
 * the message text.
 */
using System;
using System.Runtime.InteropServices;

namespace FENROREX.AppAuth.LicenseInfo {
    [StructLayout(LayoutKind.Sequential)]
    internal struct ExternNotification : IDisposable {
        public int Show;
        public uint Repeat;
        
        public ExternString Message;

        public void Dispose() {
            Message.Dispose();
        }

        public INotification ToNotification() {
            return new Notification(this);
        }
    }
        
    internal class Notification : INotification {
        /// <summary>
        /// RepeatPeriod is left at TimeSpan.Zero.
        /// </summary>
        public Notification() {
            IsNeedShow = false;
            Message = string.Empty;
        }

        public Notification(ExternNotification en) {
            // Only the value 1 turns the notice on.
            IsNeedShow = en.Show == 1;
            // Converts seconds to a TimeSpan, e.g. Repeat 3600 gives one hour.
            RepeatPeriod = TimeSpan.FromSeconds(en.Repeat);
            Message = en.Message.GetString();
        }

        public bool IsNeedShow { get; }

        public TimeSpan RepeatPeriod { get; }

        public string Message { get; }
    }
}
