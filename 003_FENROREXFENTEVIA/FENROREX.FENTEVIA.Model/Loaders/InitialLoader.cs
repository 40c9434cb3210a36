using System.Threading.Tasks;
using FENROREX.FENTEVIA.Model.CacheModel;
using FENROREX.FENTEVIA.ViewModel.Windows;

namespace FENROREX.FENTEVIA.Model.Loaders
{
    /// <summary>
    /// The start-up load: the model from the cache folder (an empty folder gives an empty
    /// catalogue), then the root page, which ends the navigation's initial state.
    /// </summary>
    public sealed class InitialLoader : IInitialLoader
    {
        private readonly CatalogueStore _catalogueStore;
        private readonly IMainWindow _mainWindow;

        public InitialLoader(CatalogueStore catalogueStore, IMainWindow mainWindow)
        {
            _catalogueStore = catalogueStore;
            _mainWindow = mainWindow;
        }

        public Task Load()
        {
            return Task.Run(() =>
            {
                _catalogueStore.Reload();
                _mainWindow.ShowRootPage();
            });
        }
    }
}
