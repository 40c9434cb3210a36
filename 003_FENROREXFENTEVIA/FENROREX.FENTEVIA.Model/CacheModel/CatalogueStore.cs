using System.IO;
using FENROREX.FENTEVIA.Environments.Stubs;
using Newtonsoft.Json;
using Reactive.Bindings;

namespace FENROREX.FENTEVIA.Model.CacheModel
{
    /// <summary>
    /// The catalogue that the cache folder holds; every part of the model reads it from here and
    /// follows it when a reload replaces it.
    /// </summary>
    public class CatalogueStore
    {
        public const string FileName = "catalogue.json";

        private readonly ICacheFolderProvider _cacheFolder;
        private readonly ReactivePropertySlim<Catalogue> _catalogue = new ReactivePropertySlim<Catalogue>(new Catalogue());

        public CatalogueStore(ICacheFolderProvider cacheFolder)
        {
            _cacheFolder = cacheFolder;
        }

        public IReadOnlyReactiveProperty<Catalogue> Catalogue => _catalogue;

        public string GetPath(string fileName) => Path.Combine(_cacheFolder.CacheFolderPath, fileName);

        /// <summary>
        /// Reads the catalogue file of the cache folder; an empty folder gives an empty catalogue.
        /// </summary>
        public void Reload()
        {
            var path = GetPath(FileName);
            _catalogue.Value = File.Exists(path)
                ? JsonConvert.DeserializeObject<Catalogue>(File.ReadAllText(path)) ?? new Catalogue()
                : new Catalogue();
        }
    }
}
