/*
 * Supplies the auth module's settings and the app's version and user agent. AppAuthSettings is
 * built by the Grace container through its imported constructor. At that point it copies the cache
 * folder, the user agent and the formatted version once; its other values are fixed.
 * VersionProvider serves both the version and the user-agent header that is built from it.
 */
using System;
using FENROREX.AppAuthModule;
using FENROREX.FENTEVIA.Environments.Stubs;
using FENROREX.Toolkit.RestApiInterfaces;
using FENROREX.Toolkit.Versioning;

namespace FENROREX.FENTEVIA.Domain
{
    internal class AppAuthSettings : IAppAuthSettings
    {
        [Grace.DependencyInjection.Attributes.Import]
        public AppAuthSettings(ICacheFolderProvider fs, IUserAgentHeaderProvider headerProvider, IVersionProvider versionProvider)
        {
            CacheFolderPath = fs.CacheFolderPath;
            AppUserAgent = headerProvider.UserAgent;
            VersionString = versionProvider.GetVersion().GetAsString(4);
        }

        public String BillingApiKey => "billing_api";

        public String AppApiKey => "fentevia_api";

        public String CacheFolderPath { get; }

        public UInt32 AppId => 5;

        public String AppStrId => "fentevia";

        public String AppUserAgent { get; }

        public String VersionString { get; }
    }

    class VersionProvider : IVersionProvider, IUserAgentHeaderProvider
    {
        private readonly IVersion _version = new VersionImplementation("4.2.1.9.134");

        public IVersion GetVersion() => _version;

        public String GetVersionAsString() => GetVersion().GetAsString(4);

        /// <summary>
        /// The version part uses the same GetAsString(4) formatting as VersionString.
        /// </summary>
        public string UserAgent => $"GC - Forming Defects v.{GetVersionAsString()}";
    }
}
