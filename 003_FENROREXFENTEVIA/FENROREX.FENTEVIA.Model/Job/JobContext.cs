/*
 * Bundles the user and container contexts and remembers the last user who logged in.
 */
using System;
using System.Reactive.Linq;
using FENROREX.FENTEVIA.Model.Job.Containers;
using FENROREX.FENTEVIA.Model.Job.Users;

namespace FENROREX.FENTEVIA.Model.Job
{
    public class JobContext : IJobContext
    {
        public JobContext(IUserContext userContext, IContainerContext containerContext)
        {
            UserContext = userContext;
            ContainerContext = containerContext;
            // Null values are filtered out, so a logout does not clear LastUser; only the next
            // login replaces it.
            userContext.CurrentUser
                .Where(user => user != null)
                .Subscribe(user => LastUser = user);
        }

        public IUserContext UserContext { get; }

        public IContainerContext ContainerContext { get; }

        public IUser LastUser { get; private set; }
    }
}
