/*
 * Pairs a text fragment with a style value for display.
 */
namespace FENROREX.FENTEVIA.Pages.SearchEngine
{
    public class SearchableFieldPartString
    {
        public StyleEnum Style { get; set; }
        public string Value { get; set; }
    }
}
