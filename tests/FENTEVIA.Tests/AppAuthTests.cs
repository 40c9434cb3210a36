/*
 * Drives the auth service built by ServiceProvider's builder directly, with no module in between.
 * Spawn fills the builder with fixed app, cache, path-key, version, user-agent and identity
 * settings, can attach a log callback, and returns a new service on each call. The tests cover the
 * demo data after a refused check, key checks that leave Current alone, empty auth info, how
 * GetApiUrl combines the environment variable with the app path key, an encrypt/decrypt round
 * trip, use of a spent builder, and the messages passed to the log callback.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using FENROREX.AppAuth;
using Xunit;

namespace FENTEVIA.Tests
{
    /// <summary>
    /// FENROREX.AppAuth over the engine stand-in (stubs/app_auth). The engine reads
    /// APP_AUTH_API_URL with getenv, so the variable is set in the native environment; test
    /// classes that touch it share this collection.
    /// </summary>
    [Collection("APP_AUTH_API_URL")]
    public class AppAuthTests
    {
        [DllImport("libc")]
        private static extern int setenv(string name, string value, int overwrite);

        /// <summary>
        /// Removing the variable is how the test shows GetApiUrl returning an empty string when it
        /// is absent.
        /// </summary>
        [DllImport("libc")]
        private static extern int unsetenv(string name);

        /// <summary>
        /// A null log means no callback. Every setter returns the builder, and Spawn ends the
        /// chain.
        /// </summary>
        private static IAuthService Spawn(Action<int, string> log = null)
        {
            return ServiceProvider.GetAuthServiceBuilder(log)
                .SetAppId(5, "fentevia")
                .SetCacheFolder("/tmp/fentevia")
                .SetApiPathKeys("fentevia_api", "billing_api")
                .SetAppVersion("1.0.0")
                .SetUserAgent("FENTEVIA/1.0.0")
                .SetComputerIdentity("id-1", "PC-1")
                .Spawn();
        }

        [Fact]
        public void CheckLicenseIsRefusedAndCurrentBecomesTheDemoData()
        {
            var service = Spawn();

            // No key has been given, so the check answers NoLicenseKey, and Current then holds the
            // demo data asserted below.
            Assert.Equal(LicenseCheckResult.NoLicenseKey, service.CheckLicense());

            var current = service.Current;
            Assert.True(current.PlanFeatures.IsDemoMode);
            Assert.False(current.PlanFeatures.IsFeedbackFeatureEnabled);
            Assert.False(current.PlanFeatures.IsTopDefectsFeatureEnabled);
            Assert.Equal("Demo", current.PlanInfo.PlanName);
            Assert.True(current.Notification.IsNeedShow);
            Assert.Equal(TimeSpan.FromHours(1), current.Notification.RepeatPeriod);
            Assert.Contains("demo mode", current.Notification.Message);
            Assert.Equal(new DateTime(2024, 1, 1), current.CreatedDate);
            Assert.Equal(new DateTime(2024, 1, 31), current.NextPayment);
            // The key is an empty string, not null.
            Assert.Equal(string.Empty, current.LicenseKey);
        }

        [Fact]
        public void KeyIsRefusedEvenWithChecksTurnedOffAndCurrentStays()
        {
            // Only the app id is set, and server checks and app auth are turned off; the key
            // checks below are refused all the same.
            var service = ServiceProvider.GetAuthServiceBuilder()
                .SetAppId(5, "fentevia")
                .TurnOffServerChecks()
                .TurnOffAppAuth()
                .Spawn();
            // CheckLicense runs first so that Current holds the demo data before its reference is
            // taken.
            service.CheckLicense();
            var before = service.Current;

            Assert.Equal(LicenseCheckResult.InvalidKey, service.CheckLicenseKey("AAAA-BBBB-CCCC-DDDD"));
            // An empty key also gives InvalidKey here, not NoLicenseKey as CheckLicense gave.
            Assert.Equal(LicenseCheckResult.InvalidKey, service.CheckLicenseKey(string.Empty));
            Assert.Same(before, service.Current);
            Assert.Equal(AuthServiceState.Invalid, service.ServiceState);
        }

        [Fact]
        public void AuthInfoIsEmptyWithTheDemoPlan()
        {
            // Token and ids are checked as empty and zero, while the demo plan's flags still come
            // through.
            var info = Spawn().GetAuthInfo();

            Assert.Equal(string.Empty, info.Token);
            Assert.Equal(0u, info.Session.CustomerId);
            Assert.Equal(0u, info.Session.LineId);
            Assert.True(info.Session.PlanFeatures.IsDemoMode);
            Assert.False(info.Session.PlanFeatures.IsFeedbackFeatureEnabled);
        }

        [Fact]
        public void ApiUrlJoinsTheVariableWithTheAppPathKeyAndIsEmptyWithoutIt()
        {
            // Saved so the finally block can put back a value that existed before the test.
            var saved = Environment.GetEnvironmentVariable("APP_AUTH_API_URL");
            // The service is spawned before the variable changes, so the asserts show that
            // GetApiUrl reads the variable on every call, not once at spawn.
            var service = Spawn();
            try
            {
                // With or without a trailing slash on the base, exactly one slash separates it
                // from the key: "…:5080" gives "…:5080/fentevia_api/".
                setenv("APP_AUTH_API_URL", "http://127.0.0.1:5080", 1);
                Assert.Equal("http://127.0.0.1:5080/fentevia_api/", service.GetApiUrl());
                setenv("APP_AUTH_API_URL", "http://127.0.0.1:5080/", 1);
                Assert.Equal("http://127.0.0.1:5080/fentevia_api/", service.GetApiUrl());
                unsetenv("APP_AUTH_API_URL");
                Assert.Equal(string.Empty, service.GetApiUrl());
            }
            finally
            {
                // When no value was saved, nothing is set, so the variable stays removed as the
                // unsetenv above left it.
                if (saved != null)
                    setenv("APP_AUTH_API_URL", saved, 1);
            }
        }

        [Fact]
        public void EncryptThenDecryptGivesTheInputBack()
        {
            var service = Spawn();
            // Low values, high values and a run of equal bytes, so the round trip covers more than
            // one kind of input.
            var input = new byte[] { 0, 1, 2, 3, 250, 251, 252, 253, 65, 65, 65, 65 };

            byte[] encrypted;
            // Each Get hands out a disposable object; a separate one decrypts, which shows that
            // decryption does not depend on the instance that encrypted.
            using (var crypt = service.Get())
                encrypted = crypt.Encrypt(input);
            using (var crypt = service.Get())
                Assert.Equal(input, crypt.Decrypt(encrypted));

            // The output has the same length as the input, so no header or padding is added, yet
            // it differs from the input.
            Assert.Equal(input.Length, encrypted.Length);
            Assert.NotEqual(input, encrypted);
        }

        [Fact]
        public void BuilderUsedAfterSpawnThrows()
        {
            var builder = ServiceProvider.GetAuthServiceBuilder().SetAppId(5, "fentevia");
            // Spawn disposes the builder, so both the later setter and a second Spawn throw
            // ObjectDisposedException.
            builder.Spawn();

            Assert.Throws<ObjectDisposedException>(() => builder.SetAppVersion("1.0.0"));
            Assert.Throws<ObjectDisposedException>(() => builder.Spawn());
        }

        [Fact]
        public void LogCallbackReceivesTheEngineMessages()
        {
            var messages = new List<string>();
            // The level argument is ignored; only the text is collected.
            var service = Spawn((level, message) => messages.Add(message));

            service.CheckLicense();
            service.CheckLicenseKey("KEY-1");
            ((IDisposable)service).Dispose();

            // The messages cover the builder calls, spawn, the check and the refused key, and the
            // dispose message must be the last one recorded.
            Assert.Contains("set_app_id: 5 fentevia", messages);
            Assert.Contains("set_api_path_keys: fentevia_api billing_api", messages);
            Assert.Contains(messages, m => m.StartsWith("spawn: app 5"));
            Assert.Contains(messages, m => m.StartsWith("perform_check: "));
            Assert.Contains(messages, m => m.Contains("\"KEY-1\" is invalid"));
            Assert.Equal("service dispose", messages[messages.Count - 1]);
        }
    }
}
