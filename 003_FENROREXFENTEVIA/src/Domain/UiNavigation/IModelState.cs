namespace FENROREX.FENTEVIA.Domain.UiNavigation
{
    /// <summary>
    /// What a page's view model keeps of what it shows, so Back can rebuild it.
    /// </summary>
    public interface IModelState
    {
    }
}
