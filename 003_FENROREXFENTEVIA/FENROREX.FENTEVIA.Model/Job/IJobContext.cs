using FENROREX.FENTEVIA.Model.Job.Containers;
using FENROREX.FENTEVIA.Model.Job.Users;

namespace FENROREX.FENTEVIA.Model.Job
{
    /// <summary>
    /// Who works on the line and on which job.
    /// </summary>
    public interface IJobContext
    {
        IUserContext UserContext { get; }

        IContainerContext ContainerContext { get; }

        /// <summary>
        /// The user who logged in last; kept after the logout. Null before the first login.
        /// </summary>
        IUser LastUser { get; }
    }
}
