/*
 * AQL sampling plan kind: single or double.
 */
namespace FENROREX.FENTEVIA.Pages.Tools.AQL
{
    public enum AQLPlanType
    {
        Single,
        Double
    }
}
