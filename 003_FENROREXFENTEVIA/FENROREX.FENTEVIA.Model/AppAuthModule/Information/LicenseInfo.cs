using System;
using FENROREX.AppAuth.LicenseInfo;
using EngineNotificationData = FENROREX.AppAuth.LicenseInfo.INotification;

namespace FENROREX.AppAuthModule.Information
{
    /// <summary>
    /// The engine's licence data as the module's licence information.
    /// </summary>
    internal class LicenseInfo : ILicenseInfo
    {
        public LicenseInfo(ILicenseData data)
        {
            Notification = new EngineNotification(data.Notification);
        }

        public INotification Notification { get; }

        private class EngineNotification : INotification
        {
            public EngineNotification(EngineNotificationData notification)
            {
                IsNeedShow = notification.IsNeedShow;
                RepeatPeriod = notification.RepeatPeriod;
                Message = notification.Message;
            }

            public bool IsNeedShow { get; }

            public TimeSpan RepeatPeriod { get; }

            public string Message { get; }
        }
    }
}
