/*
 * Defect categories, where Undefined is 0 and so the enum's default value.
 */
namespace FENROREX.FENTEVIA.Pages.DefectMainPage
{
    public enum DefectCategoryName
    {
        Undefined,
        Apperance,
        Damaged,
        Fracture,
        Inclusion,
        Physical,
        Protrusion
    }
}
