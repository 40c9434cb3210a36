/*
 * Outcome of sending FixIt feedback, and the views the FixIt viewer can show.
 */
namespace FENROREX.FENTEVIA.Pages.FixItViewer
{
    public enum FixItFeedbackSendResult
    {
        Unknown,
        Ok,
        Error
    }

    public enum FixItViewerState
    {
        ViewFixIt,
        ViewQuestion,
        ViewSending,
        ViewSendResult
    }
}
