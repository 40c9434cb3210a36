using Reactive.Bindings;

namespace FENROREX.FENTEVIA.Model.Io
{
    /// <summary>
    /// Whether the server answered the last ping.
    /// </summary>
    public interface IPingService
    {
        IReadOnlyReactiveProperty<bool> IsOnline { get; }
    }
}
