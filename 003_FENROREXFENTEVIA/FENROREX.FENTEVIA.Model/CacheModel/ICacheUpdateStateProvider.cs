/*
 * Exposes whether a cache update is running, for anyone watching it.
 */
using Reactive.Bindings;

namespace FENROREX.FENTEVIA.Model.CacheModel
{
    public interface ICacheUpdateStateProvider
    {
        IReadOnlyReactiveProperty<CacheUpdaterState> UpdateState { get; }
    }
}
