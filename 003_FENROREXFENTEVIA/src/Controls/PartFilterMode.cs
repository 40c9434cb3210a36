/*
 * Selection modes for a part filter: one part, many parts, or viewing only.
 */
namespace FENROREX.FENTEVIA.Controls
{
    public enum PartFilterMode
    {
        SelectOne = 0,
        SelectMany = 1,
        OnlyView = 2
    }
}
