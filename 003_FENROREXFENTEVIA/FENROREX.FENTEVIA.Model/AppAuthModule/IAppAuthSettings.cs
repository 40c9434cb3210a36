namespace FENROREX.AppAuthModule
{
    /// <summary>
    /// What the licence engine is built from: the app's ids, its API path keys, cache folder,
    /// version and User-Agent.
    /// </summary>
    public interface IAppAuthSettings
    {
        string BillingApiKey { get; }

        string AppApiKey { get; }

        string CacheFolderPath { get; }

        uint AppId { get; }

        string AppStrId { get; }

        string AppUserAgent { get; }

        string VersionString { get; }
    }
}
