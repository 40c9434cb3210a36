namespace FENROREX.FENTEVIA.Model.Job.Users
{
    /// <summary>
    /// What a user may do: in training mode his messages are marked as training and fix-it
    /// feedback is only simulated.
    /// </summary>
    public interface IUserPriveleges
    {
        bool PerformsTrainingMode { get; }
    }
}
