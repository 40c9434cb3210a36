using FENROREX.AppAuth.AuthInfo;
using Reactive.Bindings;

namespace FENROREX.AppAuthModule
{
    /// <summary>
    /// The engine's session: its token and the customer and line it belongs to.
    /// </summary>
    public interface ISessionProvider
    {
        IReadOnlyReactiveProperty<IAuthInfo> Session { get; }
    }
}
