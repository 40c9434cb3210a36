using System;

namespace FENROREX.AppAuthModule.Information
{
    /// <summary>
    /// The licence information the program reads.
    /// </summary>
    public interface ILicenseInfo
    {
        string PlanName { get; }

        string LicenseKey { get; }

        DateTime CreatedDate { get; }

        DateTime NextPayment { get; }

        INotification Notification { get; }
    }
}
