/*
 * View states of the send-message page: ready, confirmation, sending, error and success.
 */
namespace FENROREX.FENTEVIA.Pages.Messaging
{
    public enum SendMessageViewState
    {
        Ready,
        Conformation,
        Sending,
        Error,
        Success
    }
}
