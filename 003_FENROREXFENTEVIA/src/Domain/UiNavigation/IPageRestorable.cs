/*
 * A page that exposes its navigation model and saves or reapplies its view state.
 */
namespace FENROREX.FENTEVIA.Domain.UiNavigation
{
    public interface IPageRestorable
    {
        IViewState GetState();
        INavigationModel Model { get; }
        void SetState(IViewState viewState);
    }
}
