/*
 * Whether a FixIt entry is a step or a new solution.
 */
namespace FENROREX.FENTEVIA.Pages.FixItViewer
{
    public enum FixItStepKind
    {
        FixItStep,
        FixItNewSolution
    }
}
