using System;
using System.Collections.Generic;
using System.Reactive;
using Reactive.Bindings;

namespace FENROREX.FENTEVIA.Model.Job.Users
{
    /// <summary>
    /// The catalogue's users and the one logged in.
    /// </summary>
    public interface IUserContext
    {
        IEnumerable<IUser> Users { get; }

        /// <summary>
        /// Null while nobody is logged in.
        /// </summary>
        IReadOnlyReactiveProperty<IUser> CurrentUser { get; }

        IReadOnlyReactiveProperty<bool> IsLoggedIn { get; }

        /// <summary>
        /// The privileges of the current user.
        /// </summary>
        IReadOnlyReactiveProperty<IUserPriveleges> Priveleges { get; }

        /// <summary>
        /// Fires when a reload has replaced the user list.
        /// </summary>
        IObservable<Unit> OnUserListUpdated { get; }

        /// <summary>
        /// True when the PIN is the user's. With setAsCurrent the user becomes the current one
        /// and the login is counted; without it only the PIN is checked.
        /// </summary>
        bool Login(int userId, string pinCode, bool setAsCurrent);

        void Logout();

        /// <summary>
        /// Nobody logged in and service users work in training mode.
        /// </summary>
        IUserPriveleges GetUserPrivelegesState(IUser user);
    }
}
