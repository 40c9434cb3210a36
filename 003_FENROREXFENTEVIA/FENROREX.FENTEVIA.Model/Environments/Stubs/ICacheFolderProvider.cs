namespace FENROREX.FENTEVIA.Environments.Stubs
{
    /// <summary>
    /// The folder that keeps the downloaded catalogue, its images and the login counts.
    /// </summary>
    public interface ICacheFolderProvider
    {
        string CacheFolderPath { get; }
    }
}
