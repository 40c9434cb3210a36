namespace FENROREX.FENTEVIA.Model.Domain.Interfaces
{
    /// <summary>
    /// The standard operating procedure text for one defect classification.
    /// </summary>
    public interface ISopMessage
    {
        string MessageText { get; }
    }
}
