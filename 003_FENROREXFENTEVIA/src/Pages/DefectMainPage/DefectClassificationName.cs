/*
 * Defect severity classes, where Undefined is 0 and so the default value.
 */
namespace FENROREX.FENTEVIA.Pages.DefectMainPage
{
    public enum DefectClassificationName
    {
        Undefined,
        Critical,
        Major,
        Minor
    }
}
