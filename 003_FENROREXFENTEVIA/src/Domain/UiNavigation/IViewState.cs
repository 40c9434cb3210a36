namespace FENROREX.FENTEVIA.Domain.UiNavigation
{
    /// <summary>
    /// What a restorable page keeps of its own view (scroll position, page index) for Back.
    /// </summary>
    public interface IViewState
    {
    }
}
