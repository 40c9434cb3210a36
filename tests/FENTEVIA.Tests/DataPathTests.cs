/*
 * Follows data from the server into the cache folder and on into the models. CacheSystem downloads
 * through WebApiSystem into the store's folder and resets the context through ContextReseter.
 * ContextReseter reloads the store and reports progress. InitialLoader reads the folder and then
 * shows the root page, and WebApiSystem counts the bytes it sends and receives. ServerFixture
 * serves the catalogue file found in the test output's data folder. The class supplies cache
 * folder and user agent and deletes the folder on Dispose. The failure cases check that a failed
 * update writes no file, keeps the loaded catalogue and triggers no further reset.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reactive.Linq;
using System.Threading.Tasks;
using FantasyNet;
using FENROREX.FENTEVIA.Environments.Stubs;
using FENROREX.FENTEVIA.Model;
using FENROREX.FENTEVIA.Model.CacheModel;
using FENROREX.FENTEVIA.Model.Io.WebRequests;
using FENROREX.FENTEVIA.Model.Loaders;
using FENROREX.FENTEVIA.Model.View;
using FENROREX.FENTEVIA.ViewModel.Windows;
using FENROREX.Toolkit.RestApiInterfaces;
using Newtonsoft.Json;
using Xunit;

namespace FENTEVIA.Tests
{
    /// <summary>
    /// The test class is the cache folder and user agent provider handed to the store and to the
    /// web system.
    /// </summary>
    public class DataPathTests : ICacheFolderProvider, IUserAgentHeaderProvider, IDisposable
    {
        /// <summary>
        /// The served catalogue, which is also copied by hand into the cache folder when a test
        /// needs a filled cache.
        /// </summary>
        private static readonly string ServedCatalogue = Path.Combine(AppContext.BaseDirectory, "data", "catalogue.json");

        /// <summary>
        /// Only the path is fixed here; the folder is created by an update or by the test, so
        /// Dispose checks that it exists.
        /// </summary>
        public string CacheFolderPath { get; } = Path.Combine(Path.GetTempPath(), "datapath-" + Guid.NewGuid().ToString("N"));

        public string UserAgent => "FENTEVIA tests";

        public void Dispose()
        {
            if (Directory.Exists(CacheFolderPath))
            {
                Directory.Delete(CacheFolderPath, true);
            }
        }

        /// <summary>
        /// Snapshot of the folder: each file's path with its content in Base64, sorted by path. Two
        /// snapshots are equal only when the same files hold the same bytes, and a missing folder
        /// gives an empty array.
        /// </summary>
        private string[] CacheFiles() => Directory.Exists(CacheFolderPath)
            ? Directory.GetFiles(CacheFolderPath, "*", SearchOption.AllDirectories).OrderBy(f => f)
                .Select(f => f + ":" + Convert.ToBase64String(File.ReadAllBytes(f))).ToArray()
            : new string[0];

        [Fact]
        public void UpdateFillsAnEmptyCacheFolderAndReloadsTheModel()
        {
            // The using block stops the server once the test ends.
            using (var server = new ServerFixture())
            {
                var store = new CatalogueStore(this);
                var reseter = new ContextReseter(store);
                var web = new WebApiSystem(server, this);
                var cache = new CacheSystem(web, store, reseter);
                var resets = 0;
                reseter.OnContextReseted.Subscribe(_ => resets++);

                // Wait blocks for the single result, and Unwrap throws the error carried by a
                // failed result, as the failure test relies on.
                cache.UpdateCache().Wait().Unwrap();

                Assert.Equal(File.ReadAllText(ServedCatalogue), File.ReadAllText(store.GetPath(CatalogueStore.FileName)));
                var catalogue = store.Catalogue.Value;
                Assert.Equal("Line 3", catalogue.LineName);
                Assert.Equal(JsonConvert.DeserializeObject<Catalogue>(File.ReadAllText(ServedCatalogue)).Defects.Count, catalogue.Defects.Count);
                // Every image name and every animation, with nulls dropped, must exist as a file
                // under "images".
                var images = catalogue.Defects.SelectMany(d => d.Images.Select(i => i.Name).Append(d.Animation)).Where(n => n != null);
                Assert.All(images, name => Assert.True(File.Exists(Path.Combine(CacheFolderPath, "images", name)), name));
                var files = Directory.GetFiles(CacheFolderPath, "*", SearchOption.AllDirectories);
                // InBytes equals the size of all files written, so the catalogue and images
                // account for every byte counted as received.
                Assert.Equal(files.Sum(f => new FileInfo(f).Length), web.Statistics.InBytes);
                Assert.Equal(0, web.Statistics.OutBytes);
                // A successful update resets the context once and returns the state to Idle.
                Assert.Equal(1, resets);
                Assert.Equal(CacheUpdaterState.Idle, cache.UpdateState.Value);
            }
        }

        [Fact]
        public void FailedUpdateLeavesTheCacheAndTheModelAsTheyWere()
        {
            // The server is not in a using block, because it is stopped halfway through to make
            // the second update fail.
            var server = new ServerFixture();
            var store = new CatalogueStore(this);
            var reseter = new ContextReseter(store);
            var web = new WebApiSystem(server, this);
            var cache = new CacheSystem(web, store, reseter);
            var resets = 0;
            reseter.OnContextReseted.Subscribe(_ => resets++);
            var empty = store.Catalogue.Value;

            // The catalogue arrives but its images do not: nothing is written.
            var withoutImages = new CacheSystem(new ImagesFail(web), store, reseter);
            // The catalogue downloads but every image request fails, so the update fails with the
            // image error.
            Assert.ThrowsAny<HttpRequestException>(() => withoutImages.UpdateCache().Wait().Unwrap());
            // Not even the catalogue file is written, so nothing reaches the folder before all
            // downloads have succeeded.
            Assert.Empty(CacheFiles());
            Assert.Same(empty, store.Catalogue.Value);

            cache.UpdateCache().Wait().Unwrap();
            var files = CacheFiles();
            var catalogue = store.Catalogue.Value;
            server.Dispose();
            var states = new List<CacheUpdaterState>();
            // Subscribed after the good update, so the first state seen is the current Idle,
            // followed by Update and Idle for the failing run.
            cache.UpdateState.Subscribe(states.Add);

            Assert.ThrowsAny<HttpRequestException>(() => cache.UpdateCache().Wait().Unwrap());

            Assert.Equal(new[] { CacheUpdaterState.Idle, CacheUpdaterState.Update, CacheUpdaterState.Idle }, states);
            Assert.Equal(files, CacheFiles());
            Assert.Same(catalogue, store.Catalogue.Value);
            // The only reset counted is the one from the successful update; neither failure caused
            // one.
            Assert.Equal(1, resets);
        }

        [Fact]
        public void ResetReloadsTheModelReportingProgressUntilItEnds()
        {
            Directory.CreateDirectory(CacheFolderPath);
            // The cache is filled by copying the served file, with no server involved.
            File.Copy(ServedCatalogue, Path.Combine(CacheFolderPath, CatalogueStore.FileName));
            var store = new CatalogueStore(this);
            var reseter = new ContextReseter(store);
            var progress = new List<float>();
            var completed = 0;
            // Each reset publishes a progress observable. Each value is recorded only while
            // AtUpdateProcess is true, otherwise as -1, so the expected 0 and 1 show the flag was
            // set during progress.
            reseter.OnResetStarted.Subscribe(p => p.Subscribe(
                f => progress.Add(reseter.AtUpdateProcess ? f : -1), () => completed++));
            var resets = 0;
            reseter.OnContextReseted.Subscribe(_ => resets++);

            reseter.Reset().Wait();

            Assert.Equal(new[] { 0f, 1f }, progress);
            Assert.Equal(1, completed);
            Assert.False(reseter.AtUpdateProcess);
            Assert.Equal(1, resets);
            Assert.NotEmpty(store.Catalogue.Value.Defects);

            // An unreadable cache ends the reset too, with the error and the model kept.
            var catalogue = store.Catalogue.Value;
            // The file holds invalid JSON, so the reset fails with a JsonException. Its progress
            // still completes, the flag is cleared and the catalogue stays the same.
            File.WriteAllText(Path.Combine(CacheFolderPath, CatalogueStore.FileName), "{");
            Assert.ThrowsAny<JsonException>(() => reseter.Reset().Wait());
            Assert.Equal(2, completed);
            Assert.False(reseter.AtUpdateProcess);
            Assert.Same(catalogue, store.Catalogue.Value);
        }

        [Fact]
        public async Task InitialLoadReadsTheCacheFolderThenShowsTheRootPage()
        {
            // No cache folder exists yet.
            var store = new CatalogueStore(this);
            var window = new MainWindow(store);

            // With nothing to read, the load still shows the root page, with an empty catalogue of
            // 0 defects.
            await new InitialLoader(store, window).Load();
            Assert.Equal(new[] { 0 }, window.DefectsAtRootPage);

            Directory.CreateDirectory(CacheFolderPath);
            File.Copy(ServedCatalogue, Path.Combine(CacheFolderPath, CatalogueStore.FileName));
            // The same store is loaded again after the file is copied in, so the last entry equals
            // its defect count.
            await new InitialLoader(store, window).Load();
            Assert.Equal(store.Catalogue.Value.Defects.Count, window.DefectsAtRootPage.Last());
            Assert.NotEqual(0, window.DefectsAtRootPage.Last());
        }

        [Fact]
        public void RequestsSucceedOnlyWhileTheServerRunsAndCountTheirBytes()
        {
            var server = new ServerFixture();
            var web = new WebApiSystem(server, this);

            // "ping" answers, while the path "nothing" fails with an HttpRequestException.
            Assert.NotNull(web.GetRequest<Pong>("ping").Wait().Unwrap());
            Assert.ThrowsAny<HttpRequestException>(() => web.GetRequest<Pong>("nothing").Wait().Unwrap());
            var inBytes = web.Statistics.InBytes;
            // The server echoes the posted fields and adds an Id.
            var stored = web.PostRequest<Dictionary<string, object>>("messages", new { Text = "Stone in body" }).Wait().Unwrap();
            Assert.Equal("Stone in body", stored["Text"]);
            Assert.True(stored.ContainsKey("Id"));
            // OutBytes is the length of the body serialized to JSON; the text is ASCII, so
            // characters and bytes agree.
            Assert.Equal(JsonConvert.SerializeObject(new { Text = "Stone in body" }).Length, web.Statistics.OutBytes);
            Assert.True(web.Statistics.InBytes > inBytes);

            server.Dispose();
            // Once the server is stopped, even the request that worked before fails.
            Assert.ThrowsAny<HttpRequestException>(() => web.GetRequest<Pong>("ping").Wait().Unwrap());
        }

        /// <summary>
        /// Empty type: the ping body is only deserialized, and only its being non-null is checked.
        /// </summary>
        private class Pong
        {
        }

        /// <summary>
        /// Wraps a web system and fails every path starting with "images/" with an error result,
        /// without asking the server. Other requests and the statistics go to the wrapped system.
        /// </summary>
        private class ImagesFail : IWebApiSystem
        {
            private readonly IWebApiSystem _web;

            public ImagesFail(IWebApiSystem web) => _web = web;

            public RequestStatistics Statistics => _web.Statistics;

            public IObservable<IResult<T>> GetRequest<T>(string path) => path.StartsWith("images/")
                ? Observable.Return(Fp.Err<T>(new HttpRequestException(path)))
                : _web.GetRequest<T>(path);

            public IObservable<IResult<T>> PostRequest<T>(string path, object body) => _web.PostRequest<T>(path, body);
        }

        /// <summary>Records how many defects the model held each time the root page was shown.</summary>
        private class MainWindow : IMainWindow
        {
            private readonly CatalogueStore _store;

            public MainWindow(CatalogueStore store) => _store = store;

            public List<int> DefectsAtRootPage { get; } = new List<int>();

            /// <summary>
            /// Records the store's defect count at the moment the root page is shown.
            /// </summary>
            public void ShowRootPage() => DefectsAtRootPage.Add(_store.Catalogue.Value.Defects.Count);

            /// <summary>
            /// The other page methods throw, so a load that opened any other page would surface
            /// that exception.
            /// </summary>
            public IProgress<double> OpenLoadingPage() => throw new NotSupportedException();
            public void ShowPage(Uri uri) => throw new NotSupportedException();
            public void ShowPage(IViewModelParameter viewModelParameter) => throw new NotSupportedException();
            public void ShowPageModal(Uri page) => throw new NotSupportedException();
            public void ShowPageModal(IViewModelParameter viewModelParameter) => throw new NotSupportedException();
            public void ShowPreviousPage() => throw new NotSupportedException();
        }
    }
}
