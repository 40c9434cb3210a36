/*
 * Tests the job model against a catalogue written to a fresh temp folder: user login, privileges,
 * containers, and messages sent to an in-process stub server. The test class itself supplies the
 * cache folder, user-agent header and a fix-it step, so the model types read those values straight
 * from it. Each fact writes the catalogue JSON, reloads a CatalogueStore over it and wraps that
 * store in contexts. Dispose deletes the folder after each fact.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using FENROREX.FENTEVIA.Environments.Stubs;
using FENROREX.FENTEVIA.Model.CacheModel;
using FENROREX.FENTEVIA.Model.Domain.Interfaces;
using FENROREX.FENTEVIA.Model.Io.WebRequests;
using FENROREX.FENTEVIA.Model.Job;
using FENROREX.FENTEVIA.Model.Job.Containers;
using FENROREX.FENTEVIA.Model.Job.Users;
using FENROREX.FENTEVIA.Model.Messaging;
using FENROREX.Toolkit.RestApiInterfaces;
using Newtonsoft.Json;
using Xunit;

namespace FENTEVIA.Tests
{
    public class JobModelTests : ICacheFolderProvider, IUserAgentHeaderProvider, IFixItStep, IDisposable
    {
        public string UserAgent => "FENTEVIA tests";
        /// <summary>
        /// The fix-step id 31 is checked again in the server's echo of the FixItMessage.
        /// </summary>
        public int FixStepId => 31;
        public int DefectId => 30;
        public int Lcid => 1033;
        public int StepOrder => 0;
        public string Text => "New solution";

        /// <summary>
        /// xUnit builds a new instance for each fact, so every fact gets its own folder and shares
        /// no cache files.
        /// </summary>
        public string CacheFolderPath { get; } = Directory.CreateDirectory(
            Path.Combine(Path.GetTempPath(), "job-" + Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose() => Directory.Delete(CacheFolderPath, true);

        /// <summary>
        /// Writes the catalogue with the given users and container 7 to the store's file, then
        /// builds and reloads a store so it reflects that file. Calling it again overwrites the
        /// same file, which the reload fact uses to swap the users.
        /// </summary>
        private CatalogueStore Store(params CatalogueUser[] users)
        {
            var catalogue = new Catalogue
            {
                Users = users.ToList(),
                Containers = new List<CatalogueContainer>
                {
                    new CatalogueContainer { Id = 7, ProcessId = 2, JobNumber = "J-7", Name = "Jar" },
                },
            };
            File.WriteAllText(Path.Combine(CacheFolderPath, CatalogueStore.FileName), JsonConvert.SerializeObject(catalogue));
            var store = new CatalogueStore(this);
            store.Reload();
            return store;
        }

        /// <summary>
        /// Pins are "12" plus the id, so user 1 logs in with "121".
        /// </summary>
        private static CatalogueUser User(int id, PrivelegesLevel level) =>
            new CatalogueUser { Id = id, Name = "U" + id, Level = level, Pin = "12" + id };

        [Fact]
        public void Login_checks_the_pin_and_logout_keeps_the_last_user()
        {
            var store = Store(User(1, PrivelegesLevel.Operator));
            var users = new UserContext(store);
            var job = new JobContext(users, new ContainerContext(store));

            // A wrong pin and an unknown id both fail and leave nobody logged in.
            Assert.False(users.Login(1, "999", true));
            Assert.False(users.Login(2, "122", true));
            Assert.Null(users.CurrentUser.Value);
            Assert.False(users.IsLoggedIn.Value);

            Assert.True(users.Login(1, "121", true));
            Assert.Equal(PrivelegesLevel.Operator, users.CurrentUser.Value.Level);
            Assert.True(users.IsLoggedIn.Value);

            // Logout clears the current user, but JobContext still reports the last one who logged
            // in.
            users.Logout();
            Assert.Null(users.CurrentUser.Value);
            Assert.False(users.IsLoggedIn.Value);
            Assert.Equal(1, job.LastUser.Id);
        }

        [Fact]
        public void Login_counts_grow_and_are_read_back_after_a_restart()
        {
            var users = new UserContext(Store(User(1, PrivelegesLevel.Operator), User(2, PrivelegesLevel.Supervisor)));
            var seen = new List<int>();
            users.UserStatesObservable.Subscribe(states => seen.Add(states.Sum(s => s.UserLoginCount)));

            // The false login passes the pin check but leaves user 1 as current, and it adds no
            // login count.
            users.Login(2, "122", true);
            users.Login(1, "121", true);
            users.Login(1, "121", true);
            Assert.True(users.Login(2, "122", false));
            Assert.Equal(1, users.CurrentUser.Value.Id);

            // The emitted sums are 0 and then 1, 2, 3. A new context reads counts 2 and 1, so they
            // survive rewriting the catalogue.
            var restarted = new UserContext(Store(User(1, PrivelegesLevel.Operator), User(2, PrivelegesLevel.Supervisor)));
            Assert.Equal(new[] { 0, 1, 2, 3 }, seen);
            Assert.Equal(2, restarted.UserStates.Single(s => s.UserId == 1).UserLoginCount);
            Assert.Equal(1, restarted.UserStates.Single(s => s.UserId == 2).UserLoginCount);
        }

        [Fact]
        public void Only_service_users_and_nobody_work_in_training_mode()
        {
            var users = new UserContext(Store(
                User(1, PrivelegesLevel.Administrator), User(2, PrivelegesLevel.Supervisor), User(3, PrivelegesLevel.Operator), User(4, PrivelegesLevel.Service)));

            // Only the Service level performs training mode; with nobody logged in the privileges
            // also do, and an Operator login clears that.
            Assert.Equal(
                new[] { false, false, false, true },
                users.Users.OrderBy(u => u.Id).Select(u => users.GetUserPrivelegesState(u).PerformsTrainingMode));
            Assert.True(users.Priveleges.Value.PerformsTrainingMode);
            users.Login(3, "123", true);
            Assert.False(users.Priveleges.Value.PerformsTrainingMode);
        }

        [Fact]
        public void The_current_container_is_set_by_id_and_a_reload_replaces_the_users()
        {
            var store = Store(User(1, PrivelegesLevel.Operator));
            var users = new UserContext(store);
            var containers = new ContainerContext(store);
            var updates = 0;
            users.OnUserListUpdated.Subscribe(_ => updates++);

            containers.SetCurrentContainer(7);
            Assert.Equal("J-7", containers.CurrentContainer.Value.JobNumber);
            Assert.Equal(2, containers.CurrentContainer.Value.ProcessId);

            // Overwrites the file with only user 5. Reloading the first store raises
            // OnUserListUpdated once and replaces its users, so user 1 can no longer log in.
            Store(User(5, PrivelegesLevel.Service));
            store.Reload();
            Assert.Equal(1, updates);
            Assert.Equal(5, users.Users.Single().Id);
            Assert.False(users.Login(1, "121", true));
            Assert.True(users.Login(5, "125", true));
        }

        [Fact]
        public void Messages_reach_the_server_with_their_fields_and_fail_when_it_is_stopped()
        {
            // The fixture provides the API URL and this class the user-agent header; each Wait
            // returns the server's JSON echo of the message.
            var server = new ServerFixture();
            var messenger = new Messenger(new WebApiSystem(server, this));

            var text = messenger.SendMessage(new UserMessage("Blister", 4, 7, 3, true)).Wait();
            var fixIt = messenger.SendMessage(new FixItMessage(this, 7, 4, 3, false)).Wait();
            Assert.Equal(
                new object[] { "Blister", 4, 7, 3, true },
                new object[] { (string)text["Text"], (int)text["LineId"], (int)text["ContainerId"], (int)text["UserId"], (bool)text["IsTraining"] });
            Assert.Equal(
                new object[] { 31, 7, 4, 3, false },
                new object[] { (int)fixIt["Step"]["FixStepId"], (int)fixIt["ContainerId"], (int)fixIt["LineId"], (int)fixIt["UserId"], (bool)fixIt["IsTraining"] });
            // The server numbers messages consecutively, so the second id is the first plus one.
            Assert.Equal((int)text["Id"] + 1, (int)fixIt["Id"]);

            // Once the server is stopped, the send fails and Wait throws.
            server.Dispose();
            Assert.ThrowsAny<Exception>(() => messenger.SendMessage(new UserMessage("x", 4, 7, 3, false)).Wait());
        }
    }
}
