/*
 * Copies the engine's licence data, with the plan name taken from its plan info, into a fixed
 * object that the module hands out. A fresh one is made on each refresh, so an instance someone
 * holds keeps the values from the moment it was built.
 */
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
            PlanName = data.PlanInfo.PlanName;
            LicenseKey = data.LicenseKey;
            CreatedDate = data.CreatedDate;
            NextPayment = data.NextPayment;
            Notification = new EngineNotification(data.Notification);
        }

        public string PlanName { get; }

        public string LicenseKey { get; }

        public DateTime CreatedDate { get; }

        public DateTime NextPayment { get; }

        public INotification Notification { get; }

        /// <summary>
        /// Copies the engine's notification into the module's own INotification, so readers of
        /// ILicenseInfo need no engine types.
        /// </summary>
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
