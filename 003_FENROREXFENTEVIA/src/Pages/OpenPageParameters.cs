/*
 * Pairs a typed parameter with a ViewUriKey string for IViewModelParameter<T>.
 */
using FENROREX.FENTEVIA.Model.View;

namespace FENROREX.FENTEVIA.Pages
{
    public class OpenPageParameters<T> : IViewModelParameter<T>
    {
        public T Parameter { get; set; }
        public string ViewUriKey { get; set; }
    }
}
