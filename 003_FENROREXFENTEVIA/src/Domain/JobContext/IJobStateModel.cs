namespace FENROREX.FENTEVIA.Domain.JobContext
{
    /// <summary>
    /// Model of the job state.
    /// </summary>
    public interface IJobStateModel
    {
        /// <summary>
        /// Name of the current line.
        /// </summary>
        string LineName { get; }

        /// <summary>
        /// Kind of the current user.
        /// </summary>
        string UserKind { get; }

        /// <summary>
        /// Name of the current user.
        /// </summary>
        string UserName { get; }

        /// <summary>
        /// Name of the current container.
        /// </summary>
        string CurrentContainerName { get; }

        /// <summary>
        /// Indicates whether training mode is enabled.
        /// </summary>
        bool IsTrainingMode { get; }

        /// <summary>
        /// Indicates whether is a production line.
        /// </summary>
        bool IsProductionLine { get; }
    }
}
