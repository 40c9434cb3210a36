namespace FENROREX.FENTEVIA.Model.Messaging
{
    /// <summary>
    /// A text the user writes on the send message page.
    /// </summary>
    public class UserMessage : IMessage
    {
        public UserMessage(string text, int lineId, int containerId, int userId, bool isTraining)
        {
            Text = text;
            LineId = lineId;
            ContainerId = containerId;
            UserId = userId;
            IsTraining = isTraining;
        }

        public string Text { get; }

        public int LineId { get; }

        public int ContainerId { get; }

        public int UserId { get; }

        public bool IsTraining { get; }
    }
}
