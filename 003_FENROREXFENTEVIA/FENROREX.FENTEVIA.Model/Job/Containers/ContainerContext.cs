/*
 * Reads the containers from the store's current catalogue on every access, so after a reload
 * Containers lists the new catalogue's containers. The current container lives in a reactive
 * property, and only SetCurrentContainer changes it.
 */
using System.Collections.Generic;
using System.Linq;
using FENROREX.FENTEVIA.Model.CacheModel;
using Reactive.Bindings;

namespace FENROREX.FENTEVIA.Model.Job.Containers
{
    /// <summary>
    /// The containers of the catalogue that the store holds now, and the current one.
    /// </summary>
    public class ContainerContext : IContainerContext
    {
        private readonly CatalogueStore _store;
        private readonly ReactivePropertySlim<CatalogueContainer> _currentContainer =
            new ReactivePropertySlim<CatalogueContainer>();

        public ContainerContext(CatalogueStore store)
        {
            _store = store;
        }

        public IEnumerable<CatalogueContainer> Containers => _store.Catalogue.Value.Containers;

        public IReadOnlyReactiveProperty<CatalogueContainer> CurrentContainer => _currentContainer;

        public void SetCurrentContainer(int containerId)
        {
            // An id that the catalogue does not hold sets null, which clears the current
            // container.
            _currentContainer.Value = Containers.FirstOrDefault(container => container.Id == containerId);
        }
    }
}
