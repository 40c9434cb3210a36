/*
 * Navigation parameter that carries an optional integer to the page named by ViewUriKey.
 */
using FENROREX.FENTEVIA.Model.View;

namespace FENROREX.FENTEVIA.Pages.SearchEngine
{
    public class SearchEngineParameter : IViewModelParameter<int?>
    {
        public string ViewUriKey => "FENTEVIA.Keys.SearchEnginePage";
        public int? Parameter { get; set; }
    }
}
