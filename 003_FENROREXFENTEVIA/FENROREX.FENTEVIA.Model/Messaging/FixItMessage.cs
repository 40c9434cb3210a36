using FENROREX.FENTEVIA.Model.Domain.Interfaces;

namespace FENROREX.FENTEVIA.Model.Messaging
{
    /// <summary>
    /// Feedback on a fix-it step: the user has a new solution for the defect.
    /// </summary>
    public class FixItMessage : IMessage
    {
        public FixItMessage(IFixItStep step, int containerId, int lineId, int userId, bool isTraining)
        {
            Step = step;
            ContainerId = containerId;
            LineId = lineId;
            UserId = userId;
            IsTraining = isTraining;
        }

        public IFixItStep Step { get; }

        public int ContainerId { get; }

        public int LineId { get; }

        public int UserId { get; }

        public bool IsTraining { get; }
    }
}
