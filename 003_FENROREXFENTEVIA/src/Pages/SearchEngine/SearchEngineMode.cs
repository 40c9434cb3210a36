/*
 * Begin and end markers for search engine phases, and style keys for parts of a search result.
 */
namespace FENROREX.FENTEVIA.Pages.SearchEngine
{
    public enum SearchEngineMode
    {
        Undefined,
        BeginApplyFilters,
        EndApplyFilters,
        BeginUpdateSearchables,
        EndUpdateSearchables,
        BeginPerformSearch,
        EndPerformSearch
    }

    public enum StyleEnum
    {
        DefectStandardName,
        DefectCustomerName,
        DefectTags,
        HighlightedPart,
        DefectId,
        HighlightedTagsPart,
        /// <summary>
        /// These three are aliases with the same values as HighlightedPart (3), DefectCustomerName
        /// (1) and DefectId (4).
        /// </summary>
        DefectTagFound = HighlightedPart,
        DefectStandardNumber = DefectCustomerName,
        DefectUniqueNumber = DefectId
    }
}
