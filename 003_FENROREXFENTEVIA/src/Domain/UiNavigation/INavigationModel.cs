/*
 * Contract for a page model that reports whether it is restored and exports or reapplies its
 * state.
 */
using Reactive.Bindings;

namespace FENROREX.FENTEVIA.Domain.UiNavigation
{
    public interface INavigationModel
    {
        IReadOnlyReactiveProperty<bool> IsRestored { get; }
        IModelState GetState();
        void SetState(IModelState modelState);
    }
}
