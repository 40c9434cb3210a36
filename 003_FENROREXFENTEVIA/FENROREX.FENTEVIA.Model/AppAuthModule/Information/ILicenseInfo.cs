namespace FENROREX.AppAuthModule.Information
{
    /// <summary>
    /// The licence information the program reads.
    /// </summary>
    public interface ILicenseInfo
    {
        INotification Notification { get; }
    }
}
