using Reactive.Bindings;

namespace FENROREX.FENTEVIA.Model.Domain.AppDomain
{
    /// <summary>
    /// Whether the app has finished its initial load.
    /// </summary>
    public interface IAppStateProvider
    {
        IReadOnlyReactiveProperty<bool> IsInReadyState { get; }
    }
}
