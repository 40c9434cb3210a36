using System;
using System.IO;

namespace FENROREX.FENTEVIA.Environments.Stubs
{
    /// <summary>
    /// The cache folder under the user's local application data.
    /// </summary>
    public sealed class CacheFolderProvider : ICacheFolderProvider
    {
        public string CacheFolderPath { get; } = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "FENROREX", "FENTEVIA");
    }
}
