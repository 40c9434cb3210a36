namespace FENROREX.FENTEVIA.Model.View
{
    /// <summary>
    /// Names the page to open by its resource key.
    /// </summary>
    public interface IViewModelParameter
    {
        string ViewUriKey { get; }
    }

    /// <summary>
    /// A page key with the parameter handed to the page's view model.
    /// </summary>
    public interface IViewModelParameter<T> : IViewModelParameter
    {
        T Parameter { get; }
    }
}
