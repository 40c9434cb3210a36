/*
 * Lets a supervisor or an administrator unlock the job change, then makes one picked container the
 * current job. Bind subscribes to the view's OnShow, and each showing calls ResetState: back to
 * the login step, no chosen user, and Administrators reloaded from the user context. SelectUser
 * keeps the chosen user in _currentUser. TryLogin checks that user's PIN through
 * IUserContext.Login; on success it fills the container lists of processes 1, 2 and 3 and switches
 * State to JobChange. SelectContainer sets the current container on the container context and then
 * closes the menu entry kept by Bind.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FantasyNet;
using FENROREX.FENTEVIA.Model.CacheModel;
using FENROREX.FENTEVIA.Model.Job.Users;
using FENROREX.Toolkit.Rx;
using FENROREX.Toolkit.Wpf;
using static FantasyNet.Fp;

namespace FENROREX.FENTEVIA.Pages.Job
{
    /// <summary>
    /// View model for the job change page. A supervisor or an administrator picks his name and
    /// enters his PIN; then the containers of the three processes are listed, and picking one
    /// makes it the current job, which sends the program back to the root page.
    /// </summary>
    public sealed class JobChangeViewModel : DependencyObject, IViewModel
    {
        /// <summary>
        /// Only stores the contexts and wraps the three handlers; the lists stay null until the
        /// view is first shown and ResetState runs.
        /// </summary>
        public JobChangeViewModel(
            Model.Job.Users.IUserContext userContext,
            Model.Job.Containers.IContainerContext containerContext)
        {
            _userContext = userContext;
            _containerContext = containerContext;

            SelectUser = ReactiveCommand.Create<int>(ExecuteSelectUser);
            TryLogin = ReactiveCommand.Create<PasswordBox>(ExecuteTryLoginCommand);
            SelectContainer = ReactiveCommand.Create<int>(ExecuteSelectContainer);
        }

        public static readonly DependencyProperty AdministratorsProperty =
            DependencyProperty.Register(
              "Administrators",
              typeof(IUser[]),
              typeof(JobChangeViewModel),
              new PropertyMetadata(null));

        public static readonly DependencyProperty CurrentUserNameProperty =
            DependencyProperty.Register(
              "CurrentUserName",
              typeof(string),
              typeof(JobChangeViewModel),
              new PropertyMetadata(null));

        /// <summary>
        /// Set true only by a failed PIN check; picking a user, a good PIN and a reset all clear
        /// it.
        /// </summary>
        public static readonly DependencyProperty IsInErrorStateProperty =
            DependencyProperty.Register(
              "IsInErrorState",
              typeof(bool),
              typeof(JobChangeViewModel),
              new PropertyMetadata(false));

        /// <summary>
        /// The default puts the page on the login step even before the first ResetState.
        /// </summary>
        public static readonly DependencyProperty StateProperty =
            DependencyProperty.Register(
              "State",
              typeof(JobChangeViewState),
              typeof(JobChangeViewModel),
              new PropertyMetadata(JobChangeViewState.SupervisorLogin));

        /// <summary>
        /// The container lists are filled only by a good PIN check and ResetState leaves them
        /// alone, so after a later showing they hold the last lists until the next login.
        /// </summary>
        public static readonly DependencyProperty BBContainersProperty =
            DependencyProperty.Register(
              "BBContainers",
              typeof(CatalogueContainer[]),
              typeof(JobChangeViewModel),
              new PropertyMetadata(null));

        public static readonly DependencyProperty PBContainersProperty =
            DependencyProperty.Register(
              "PBContainers",
              typeof(CatalogueContainer[]),
              typeof(JobChangeViewModel),
              new PropertyMetadata(null));

        public static readonly DependencyProperty NNPBContainersProperty =
            DependencyProperty.Register(
              "NNPBContainers",
              typeof(CatalogueContainer[]),
              typeof(JobChangeViewModel),
              new PropertyMetadata(null));

        /// <summary>
        /// Administrators and supervisors, the users who may change the job.
        /// </summary>
        public IUser[] Administrators
        {
            get => (IUser[])GetValue(AdministratorsProperty);
            private set => SetValue(AdministratorsProperty, value);
        }

        public string CurrentUserName
        {
            get => (string)GetValue(CurrentUserNameProperty);
            private set => SetValue(CurrentUserNameProperty, value);
        }

        public bool IsInErrorState
        {
            get => (bool)GetValue(IsInErrorStateProperty);
            private set => SetValue(IsInErrorStateProperty, value);
        }

        public JobChangeViewState State
        {
            get => (JobChangeViewState)GetValue(StateProperty);
            private set => SetValue(StateProperty, value);
        }

        /// <summary>
        /// Containers of process 1, Blow and Blow.
        /// </summary>
        public CatalogueContainer[] BBContainers
        {
            get => (CatalogueContainer[])GetValue(BBContainersProperty);
            private set => SetValue(BBContainersProperty, value);
        }

        /// <summary>
        /// Containers of process 2, Press and Blow.
        /// </summary>
        public CatalogueContainer[] PBContainers
        {
            get => (CatalogueContainer[])GetValue(PBContainersProperty);
            private set => SetValue(PBContainersProperty, value);
        }

        /// <summary>
        /// Containers of process 3, Narrow Neck Press and Blow.
        /// </summary>
        public CatalogueContainer[] NNPBContainers
        {
            get => (CatalogueContainer[])GetValue(NNPBContainersProperty);
            private set => SetValue(NNPBContainersProperty, value);
        }

        public ICommand SelectUser { get; }

        /// <summary>
        /// Takes the PIN box itself, whose password cannot be bound.
        /// </summary>
        public ICommand TryLogin { get; }

        public ICommand SelectContainer { get; }

        public bool IsBound { get; set; }

        public string Key { get; } = "job_change";

        /// <summary>
        /// IsBound is set only inside Do, when the option holds the view as a menu element; that
        /// element is what SelectContainer later closes.
        /// </summary>
        public void Bind(IView view)
        {
            _view = Some(view as Model.TopMenuInterfaces.ITopMenuElement)
                .Do(_ => IsBound = true);

            // Without a bound menu element no OnShow subscription is made, so showings would not
            // reset the login.
            if (IsBound == true)
            {
                // Every time the view is shown the supervisor has to log in again.
                view.OnShow
                    .ObserveOnDispatcher()
                    .Subscribe(_ => ResetState());
            }
        }

        /// <summary>
        /// Parameters are ignored; the page's state comes only from the reset on each showing.
        /// </summary>
        public void ApplyActivationParameter(object parameter) { }

        private void ResetState()
        {
            State = JobChangeViewState.SupervisorLogin;
            IsInErrorState = false;
            _currentUser = null;
            CurrentUserName = null;

            // Keeps users of either level and sorts them by name; for example Zed (Supervisor),
            // Ann (another level) and Bob (Administrator) give [Bob, Zed].
            Administrators =
                _userContext
                    .Users
                    .Where(user => user.Level == PrivelegesLevel.Administrator ||
                                    user.Level == PrivelegesLevel.Supervisor)
                    .OrderBy(user => user.Name)
                    .ToArray();
        }

        /// <summary>
        /// The id is looked up only among Administrators, so users of other levels cannot be
        /// chosen.
        /// </summary>
        private void ExecuteSelectUser(int userId)
        {
            // An unknown id leaves the selection and the error state unchanged.
            Some(Administrators.FirstOrDefault(user => user.Id == userId))
                .Match(
                    user =>
                    {
                        IsInErrorState = false;
                        _currentUser = user;
                        CurrentUserName = user.Name;
                    });
        }

        /// <summary>
        /// A wrong PIN keeps _currentUser, so the same user can try again without picking his name
        /// once more.
        /// </summary>
        private void ExecuteTryLoginCommand(PasswordBox pinBox)
        {
            // The PIN is only checked: the supervisor does not replace the logged-in operator.
            Some(_currentUser)
                .Map(user => _userContext.Login(user.Id, pinBox?.Password, false))
                .Either(loginIsOk => loginIsOk)
                .Then
                .Match(
                    loginOk =>
                    {
                        IsInErrorState = false;
                        // Filled before the State change, so the JobChange step opens with lists
                        // loaded for this login.
                        UpdateContainers();
                        State = JobChangeViewState.JobChange;
                    },
                    () =>
                    {
                        // The page stays on the login step; only the error flag changes.
                        IsInErrorState = true;
                    });
        }

        private void UpdateContainers()
        {
            BBContainers = GetContainers(1);
            PBContainers = GetContainers(2);
            NNPBContainers = GetContainers(3);
        }

        /// <summary>
        /// Filters by process and sorts by job number; for example containers of process 1 with job
        /// numbers 30 and 10 give BBContainers [10, 30]. A container whose process id is not 1, 2
        /// or 3 is listed in none of the three.
        /// </summary>
        private CatalogueContainer[] GetContainers(int processId) =>
            _containerContext
                .Containers
                .Where(container => container.ProcessId == processId)
                .OrderBy(container => container.JobNumber)
                .ToArray();

        private void ExecuteSelectContainer(int containerId)
        {
            // JobStateObserver sees the new container and returns to the root page; closing the
            // entry hides this page.
            _containerContext.SetCurrentContainer(containerId);

            // Runs after SetCurrentContainer, so the job is already changed when the page closes;
            // if _view is None the page stays open.
            _view.Match(view => view.Deactivate());
        }

        /// <summary>
        /// Set by SelectUser and cleared by ResetState; TryLogin checks the PIN of this user.
        /// </summary>
        private IUser _currentUser;

        private readonly Model.Job.Users.IUserContext _userContext;

        private readonly Model.Job.Containers.IContainerContext _containerContext;

        /// <summary>
        /// None until Bind finds a menu element.
        /// </summary>
        private IOption<Model.TopMenuInterfaces.ITopMenuElement> _view =
            None<Model.TopMenuInterfaces.ITopMenuElement>();
    }
}
