/*
 * Tests the auth module (AppAuthService) and the line data built on it against the native engine.
 * Each test gets its own instance, so the constructor runs every time: it sets the engine's API
 * variable in the native environment, makes a fresh temporary cache folder and creates the service
 * over it. Dispose releases the service and then removes the folder. The tests check the demo plan
 * and notice at start, that a refused key publishes nothing new, that session ids come from the
 * engine while the line name comes from the catalogue file, and that AppState starts not ready.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using FENROREX.AppAuth;
using FENROREX.AppAuthModule;
using FENROREX.FENTEVIA.Environments.Stubs;
using FENROREX.FENTEVIA.Model.CacheModel;
using FENROREX.FENTEVIA.Model.Domain.AppDomain;
using Xunit;

namespace FENTEVIA.Tests
{
    /// <summary>
    /// The auth module over 001 and the engine stand-in, which refuses every licence. It sets the
    /// engine's APP_AUTH_API_URL, so it shares the collection of the other class that does.
    /// </summary>
    [Collection("APP_AUTH_API_URL")]
    public class AppAuthModuleTests : IDisposable
    {
        /// <summary>
        /// Base URL handed to the engine. It already ends with a slash, so GetApiUrl gives this
        /// plus "fentevia_api/".
        /// </summary>
        private const string ApiUrl = "http://127.0.0.1:5099/";

        /// <summary>
        /// A GUID-named folder under the temp path, so each test instance works in a cache folder
        /// of its own.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "auth-" + Guid.NewGuid().ToString("N"));
        private readonly AppAuthService _module;

        // The engine reads the native environment with getenv.
        [DllImport("libc")]
        private static extern int setenv(string name, string value, int overwrite);

        public AppAuthModuleTests()
        {
            // Overwrite is 1, so a value left by another class in the collection is replaced
            // before the service reads it.
            setenv("APP_AUTH_API_URL", ApiUrl, 1);
            Directory.CreateDirectory(_folder);
            _module = new AppAuthService(new Settings(_folder));
        }

        /// <summary>
        /// The service is disposed first, then the folder is deleted together with everything
        /// written into it.
        /// </summary>
        public void Dispose()
        {
            _module.Dispose();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void AtStartTheLicenceIsRefusedAndThePlanIsDemoWithTheEnginesNotice()
        {
            // Current and PlanFeatures are read through Value, and right after construction they
            // already hold the refused licence's demo data.
            var notification = _module.Current.Value.Notification;

            Assert.True(_module.PlanFeatures.Value.IsDemoMode);
            Assert.False(_module.PlanFeatures.Value.IsFeedbackFeatureEnabled);
            Assert.True(notification.IsNeedShow);
            Assert.NotEmpty(notification.Message);
            // Only a positive repeat period is required here, not a particular length.
            Assert.True(notification.RepeatPeriod > TimeSpan.Zero);
        }

        [Fact]
        public void ARefusedKeyLeavesLicenceAndPlan()
        {
            // References kept so Assert.Same can show that the refusal published no new licence or
            // plan object.
            var licence = _module.Current.Value;
            var plan = _module.PlanFeatures.Value;

            Assert.Equal(LicenseCheckResult.InvalidKey, _module.CheckLicenseKey("AAAA-BBBB-CCCC-DDDD"));
            Assert.Same(licence, _module.Current.Value);
            Assert.Same(plan, _module.PlanFeatures.Value);
        }

        [Fact]
        public void SessionLineAndApiUrlComeFromTheEngine()
        {
            // The store uses the same temp folder as the module's settings, so it reads the
            // catalogue file from that folder.
            var store = new CatalogueStore(new CacheFolder(_folder));
            var line = new LineDataProvider(_module, store);
            var session = _module.Session.Value;

            Assert.Equal(string.Empty, session.Token);
            // The engine's ids are unsigned while LineDataProvider exposes them as int, hence the
            // casts.
            Assert.Equal((int)session.Session.CustomerId, line.Customer.Value);
            Assert.Equal((int)session.Session.LineId, line.LineId.Value);
            Assert.Null(line.LineName.Value);

            // Writing the file and calling Reload is enough: the existing provider's LineName
            // follows without being recreated.
            File.WriteAllText(store.GetPath(CatalogueStore.FileName), "{\"LineName\":\"Line 7\"}");
            store.Reload();
            Assert.Equal("Line 7", line.LineName.Value);

            Assert.Equal(ApiUrl + "fentevia_api/", _module.GetApiUrl());
        }

        [Fact]
        public void AppStateBecomesReadyWhenSet()
        {
            var appState = new AppState();
            var seen = new List<bool>();
            // The subscriber receives the current false at once, before SetState, which is why the
            // expected sequence starts with false.
            appState.IsInReadyState.Subscribe(seen.Add);

            appState.SetState(true);

            Assert.Equal(new[] { false, true }, seen);
        }

        private class Settings : IAppAuthSettings
        {
            public Settings(string folder)
            {
                CacheFolderPath = folder;
            }

            /// <summary>
            /// AppApiKey is the path key that GetApiUrl appends to the base URL.
            /// </summary>
            public string BillingApiKey => "billing_api";
            public string AppApiKey => "fentevia_api";
            public string CacheFolderPath { get; }
            public uint AppId => 5;
            public string AppStrId => "fentevia";
            public string AppUserAgent => "GC - Forming Defects v.4.2.1.9";
            public string VersionString => "4.2.1.9";
        }

        private class CacheFolder : ICacheFolderProvider
        {
            public CacheFolder(string path)
            {
                CacheFolderPath = path;
            }

            public string CacheFolderPath { get; }
        }
    }
}
