/*
 * Runs the cache update. It downloads the catalogue file, parses it to learn which images it
 * names, and downloads each of them. It then writes the images and the catalogue into the cache
 * folder and asks the context reseter to reload the model from it. UpdateState is Update for the
 * whole run and returns to Idle when it ends, whether it succeeded or not. Errors do not escape
 * the observable; they come back as an Err result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Text;
using System.Threading.Tasks;
using FantasyNet;
using FENROREX.FENTEVIA.Model.Io.WebRequests;
using Newtonsoft.Json;
using NLog;
using Reactive.Bindings;

namespace FENROREX.FENTEVIA.Model.CacheModel
{
    /// <summary>
    /// Keeps the cache folder up to date with the server: the catalogue (catalogue.json) and the
    /// images it names, each under its own name in the folder images.
    /// </summary>
    public sealed class CacheSystem : ICacheSystem, ICacheUpdateStateProvider
    {
        private const string ImagesFolder = "images";
        private static readonly Logger Logger = LogManager.GetLogger("CacheModel.CacheSystem");
        private readonly IWebApiSystem _webApiSystem;
        private readonly CatalogueStore _catalogueStore;
        private readonly ContextReseter _contextReseter;
        private readonly ReactivePropertySlim<CacheUpdaterState> _updateState =
            new ReactivePropertySlim<CacheUpdaterState>(CacheUpdaterState.Idle);

        public CacheSystem(IWebApiSystem webApiSystem, CatalogueStore catalogueStore, ContextReseter contextReseter)
        {
            _webApiSystem = webApiSystem;
            _catalogueStore = catalogueStore;
            _contextReseter = contextReseter;
        }

        public IReadOnlyReactiveProperty<CacheUpdaterState> UpdateState => _updateState;

        public IObservable<IResult> UpdateCache()
        {
            // FromAsync starts a new update for each subscription, so nothing runs until someone
            // subscribes.
            return Observable.FromAsync(UpdateCacheAsync);
        }

        private async Task<IResult> UpdateCacheAsync()
        {
            _updateState.Value = CacheUpdaterState.Update;
            try
            {
                // Everything is downloaded before the first file is written, so a failed download
                // leaves the cache folder as it was.
                var catalogueFile = (await _webApiSystem.GetRequest<byte[]>("catalogue")).Unwrap();
                var catalogue = JsonConvert.DeserializeObject<Catalogue>(Encoding.UTF8.GetString(catalogueFile));
                var images = new Dictionary<string, byte[]>();
                foreach (var name in GetImageNames(catalogue))
                {
                    images[name] = (await _webApiSystem.GetRequest<byte[]>("images/" + name)).Unwrap();
                }

                Directory.CreateDirectory(_catalogueStore.GetPath(ImagesFolder));
                foreach (var image in images)
                {
                    File.WriteAllBytes(_catalogueStore.GetPath(Path.Combine(ImagesFolder, image.Key)), image.Value);
                }

                // The catalogue is written after the images it refers to, and the reload below
                // reads this file.
                File.WriteAllBytes(_catalogueStore.GetPath(CatalogueStore.FileName), catalogueFile);
                Logger.Info($"Cache updated: catalogue and {images.Count} images.");

                // Awaiting the observable waits for the reload to finish. A reload error is thrown
                // here and ends in the catch as Err, with the files already written.
                await _contextReseter.Reset();
                return Fp.Ok();
            }
            catch (Exception e)
            {
                Logger.Warn($"Cache update failed: {e.Message}");
                return Fp.Err(e);
            }
            finally
            {
                _updateState.Value = CacheUpdaterState.Idle;
            }
        }

        private static IEnumerable<string> GetImageNames(Catalogue catalogue)
        {
            // Collects the image names and the animation name of every defect, drops nulls, and
            // removes duplicates so a shared file is downloaded once. Example: defect A has images
            // a.png and b.png and no animation; defect B has b.png and animation b.gif. Together
            // they give a.png, b.png, b.gif.
            return catalogue.Defects
                .SelectMany(defect => defect.Images.Select(image => image.Name).Concat(new[] { defect.Animation }))
                .Where(name => name != null)
                .Distinct();
        }
    }
}
