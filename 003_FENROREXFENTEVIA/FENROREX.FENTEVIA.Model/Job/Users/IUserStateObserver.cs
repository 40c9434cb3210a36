using System;
using System.Collections.Generic;

namespace FENROREX.FENTEVIA.Model.Job.Users
{
    /// <summary>
    /// The login counts per user, kept in the cache folder.
    /// </summary>
    public interface IUserStateObserver
    {
        IEnumerable<UserState> UserStates { get; }

        /// <summary>
        /// Gives the current states, then the new ones after each counted login.
        /// </summary>
        IObservable<IEnumerable<UserState>> UserStatesObservable { get; }
    }
}
