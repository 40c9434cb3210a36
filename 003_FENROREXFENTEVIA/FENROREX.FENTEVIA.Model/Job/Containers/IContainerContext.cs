using System.Collections.Generic;
using FENROREX.FENTEVIA.Model.CacheModel;
using Reactive.Bindings;

namespace FENROREX.FENTEVIA.Model.Job.Containers
{
    /// <summary>
    /// The catalogue's containers (jobs) and the one the line is producing.
    /// </summary>
    public interface IContainerContext
    {
        IEnumerable<CatalogueContainer> Containers { get; }

        /// <summary>
        /// Null while no job is selected.
        /// </summary>
        IReadOnlyReactiveProperty<CatalogueContainer> CurrentContainer { get; }

        /// <summary>
        /// Makes the catalogue's container with this id the current one.
        /// </summary>
        void SetCurrentContainer(int containerId);
    }
}
