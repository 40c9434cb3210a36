/*
 * Serves the users of the store's current catalogue, checks PIN logins, and counts each login that
 * makes a user current. At construction the counts are loaded from user_states.json in the cache
 * folder. Each counted login rewrites that file as a whole and publishes the new array through
 * _states, which backs both UserStates and UserStatesObservable. IsLoggedIn and Priveleges are
 * derived from _currentUser, which only Login and Logout set. Privileges are one of two shared
 * instances.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using FENROREX.FENTEVIA.Model.CacheModel;
using Newtonsoft.Json;
using NLog;
using Reactive.Bindings;

namespace FENROREX.FENTEVIA.Model.Job.Users
{
    /// <summary>
    /// Users from the catalogue, PIN login, and the login counts kept in the cache folder.
    /// </summary>
    public class UserContext : IUserContext, IUserStateObserver
    {
        public const string StatesFileName = "user_states.json";

        private static readonly Logger Logger = LogManager.GetLogger("UserContext");

        private static readonly IUserPriveleges Training = new UserPriveleges(true);
        private static readonly IUserPriveleges Production = new UserPriveleges(false);

        private readonly CatalogueStore _store;
        private readonly ReactivePropertySlim<IUser> _currentUser = new ReactivePropertySlim<IUser>();
        private readonly ReactivePropertySlim<UserState[]> _states;

        public UserContext(CatalogueStore store)
        {
            _store = store;
            var statesPath = store.GetPath(StatesFileName);
            // A missing file means no user has any counted login yet; the file always holds the
            // whole array.
            _states = new ReactivePropertySlim<UserState[]>(File.Exists(statesPath)
                ? JsonConvert.DeserializeObject<UserState[]>(File.ReadAllText(statesPath))
                : new UserState[0]);

            IsLoggedIn = _currentUser.Select(user => user != null).ToReadOnlyReactivePropertySlim();
            // Priveleges follows the current user: nobody logged in (null) maps to Training.
            Priveleges = _currentUser.Select(GetUserPrivelegesState).ToReadOnlyReactivePropertySlim();
            // Skip(1) drops the first value that Catalogue emits, so that value is not reported as
            // a user list update.
            OnUserListUpdated = store.Catalogue.Skip(1).Select(_ => Unit.Default);
        }

        public IEnumerable<IUser> Users => _store.Catalogue.Value.Users;

        public IReadOnlyReactiveProperty<IUser> CurrentUser => _currentUser;

        public IReadOnlyReactiveProperty<bool> IsLoggedIn { get; }

        public IReadOnlyReactiveProperty<IUserPriveleges> Priveleges { get; }

        public IObservable<Unit> OnUserListUpdated { get; }

        public IEnumerable<UserState> UserStates => _states.Value;

        public IObservable<IEnumerable<UserState>> UserStatesObservable => _states;

        public bool Login(int userId, string pinCode, bool setAsCurrent)
        {
            // The user is looked up in the catalogue that is current at call time. An unknown id
            // and a wrong PIN both return false and produce the same log line, which names only
            // the id.
            var user = _store.Catalogue.Value.Users.FirstOrDefault(u => u.Id == userId);
            if (user == null || user.Pin != pinCode)
            {
                Logger.Info($"Login of user {userId} refused.");
                return false;
            }

            // Without setAsCurrent, a correct PIN changes nothing and no login is counted.
            if (setAsCurrent)
            {
                _currentUser.Value = user;
                // The count goes up on every counted login, also when the same user logs in again.
                CountLogin(userId);
            }

            return true;
        }

        public void Logout()
        {
            _currentUser.Value = null;
        }

        public IUserPriveleges GetUserPrivelegesState(IUser user)
        {
            // A Service user or null gives Training; Administrator, Supervisor and Operator give
            // Production.
            return user == null || user.Level == PrivelegesLevel.Service ? Training : Production;
        }

        private void CountLogin(int userId)
        {
            // Example: with states [{1,3},{2,1}], a login of user 1 reads 3 and builds
            // [{2,1},{1,4}], so that user's entry moves to the end; a user with no entry starts at
            // 0 and gets 1.
            var count = _states.Value.FirstOrDefault(s => s.UserId == userId)?.UserLoginCount ?? 0;
            var states = _states.Value
                .Where(s => s.UserId != userId)
                .Concat(new[] { new UserState { UserId = userId, UserLoginCount = count + 1 } })
                .ToArray();

            // The file is written before _states changes, so subscribers are told only after the
            // new counts are on disk.
            File.WriteAllText(_store.GetPath(StatesFileName), JsonConvert.SerializeObject(states));
            _states.Value = states;
        }

        private class UserPriveleges : IUserPriveleges
        {
            public UserPriveleges(bool performsTrainingMode)
            {
                PerformsTrainingMode = performsTrainingMode;
            }

            public bool PerformsTrainingMode { get; }
        }
    }
}
