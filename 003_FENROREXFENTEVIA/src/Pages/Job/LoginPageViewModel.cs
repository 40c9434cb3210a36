/*
 * Runs a login page: it keeps the selectable users in WPF dependency properties, tracks the chosen
 * user, and logs that user in with a PIN through the user context. The constructor wires context
 * resets to view visibility and, once the app reports ready, subscribes to logouts, resets,
 * user-list updates and user-state changes. Logouts and resets lead, after a half-second delay and
 * after the reseter finishes its update, to the bound top-menu view being activated with the menu
 * blocked, but only when the plan's feedback feature is enabled. Until Bind supplies an
 * ITopMenuElement, every view action does nothing because the view option is empty.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using FantasyNet;
using FENROREX.Toolkit;
using FENROREX.Toolkit.Rx;
using FENROREX.Toolkit.Wpf;
using FENROREX.Toolkit.Wpf.Toolkit;
using FENROREX.FENTEVIA.Model;
using System.Threading.Tasks;
using FENROREX.FENTEVIA.Model.Job.Users;
using FENROREX.FENTEVIA.Model.Domain;
using FENROREX.FENTEVIA.Model.Domain.Interfaces;
using System.Threading;
using FENROREX.FENTEVIA.Model.Domain.AppDomain;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using System.Reactive;
using static FantasyNet.Fp;

namespace FENROREX.FENTEVIA.Pages.Job
{
    public sealed class LoginPageViewModel : DependencyObject, IViewModel, IDisposable
    {
        public LoginPageViewModel(
            AppAuthModule.IPlanFeaturesProvider planInfoProvider, 
            Model.Job.Users.IUserContext userContext, 
            Model.Job.IJobContext jobContext, 
            Model.Job.Users.IUserStateObserver stateObserver,
            Model.IContextReseter reseter,
            IAppStateProvider appStateProvider,
            Model.Domain.AppDomain.IContextReseterObserver reseterObserver)
        {
            _planInfoProvider = planInfoProvider;
            _userContext = userContext;
            _stateObserver = stateObserver;
            _reseterObserver = reseterObserver;
            _jobContext = jobContext;
            _reseter = reseter;
            // A context reset re-evaluates view visibility; UpdateView marshals to the dispatcher
            // itself, so this callback may arrive on any thread.
            _reseter.OnContextReseted
                .Subscribe(_ =>
                {
                    UpdateView();
                })
                .AddTo(_subscriptions);

            // User-related streams are not wired here but deferred until the application reports
            // it is ready.
            SubscribeToUserContext(_userContext, appStateProvider, stateObserver);

            SelectUser = ReactiveCommand.Create<int>(ExecuteSelectUser);
            TryLogin = ReactiveCommand.Create<string>(ExecuteTryLoginCommand);
            ResetError = ReactiveCommand.Create(ExecuteResetError);
        }

        /// <summary>
        /// Exposes the static helpers as delegates so a binding can read an id or name from an
        /// untyped list item.
        /// </summary>
        public Func<object, int> UserIdGetter =>
            GetUserId;

        public Func<object, string> UserNameGetter =>
            GetUserName;

        /// <summary>
        /// Read-only keys let only code holding the key set these values, while bindings see the
        /// public DependencyProperty.
        /// </summary>
        private static readonly DependencyPropertyKey AdministratorsKey =
            DependencyProperty.RegisterReadOnly(
              "Administrators",
              typeof(IUser[]),
              typeof(LoginPageViewModel),
              new PropertyMetadata(null));

        private static readonly DependencyPropertyKey MostLogedInKey =
            DependencyProperty.RegisterReadOnly(
              "MostLogedIn",
              typeof(IUser[]),
              typeof(LoginPageViewModel),
              new PropertyMetadata(null));

        private static readonly DependencyPropertyKey OperatorsKey =
            DependencyProperty.RegisterReadOnly(
              "Operators",
              typeof(IUser[]),
              typeof(LoginPageViewModel),
              new PropertyMetadata(null));

        private static readonly DependencyPropertyKey CurrentUserIdKey =
            DependencyProperty.RegisterReadOnly(
              "CurrentUserId",
              typeof(int),
              typeof(LoginPageViewModel),
              new PropertyMetadata(0));


        public static readonly DependencyProperty AdministratorsProperty =
            AdministratorsKey.DependencyProperty;

        public static readonly DependencyProperty MostLogedInProperty =
            MostLogedInKey.DependencyProperty;

        public static readonly DependencyProperty OperatorsProperty =
            OperatorsKey.DependencyProperty;

        /// <summary>
        /// Unlike the keyed properties, CurrentUserName and IsInErrorState are registered
        /// read-write, so bindings can write them.
        /// </summary>
        public static readonly DependencyProperty CurrentUserNameProperty =
            DependencyProperty.Register(
              "CurrentUserName",
              typeof(string),
              typeof(LoginPageViewModel),
              new PropertyMetadata(null));

        public static readonly DependencyProperty CurrentUserIdProperty =
            CurrentUserIdKey.DependencyProperty;

        public static readonly DependencyProperty IsInErrorStateProperty =
            DependencyProperty.Register(
              "IsInErrorState",
              typeof(bool),
              typeof(LoginPageViewModel),
              new PropertyMetadata(false));

        public IUser[] Administrators
        {
            get => (IUser[])GetValue(AdministratorsProperty);
            set => SetValue(AdministratorsKey, value);
        }

        public IUser CurrentUser
        {
            get => _currentUser;
            // The name and id dependency properties are updated before the backing field; a null
            // user gives a null name and an id of 0 via the helpers' fallbacks.
            private set
            {
                CurrentUserName = GetUserName(value);
                SetValue(CurrentUserIdKey, GetUserId(value));
                _currentUser = value;
            }
        }

        public string CurrentUserName
        {
            get => (string)GetValue(CurrentUserNameProperty);
            set => SetValue(CurrentUserNameProperty, value);
        }

        public int CurrentUserId =>
            (int)GetValue(CurrentUserIdProperty);

        public bool IsInErrorState
        {
            get => (bool)GetValue(IsInErrorStateProperty);
            set => SetValue(IsInErrorStateProperty, value);
        }

        public IUser[] MostLogedIn
        {
            get => (IUser[])GetValue(MostLogedInProperty);
            private set => SetValue(MostLogedInKey, value);
        }

        public IUser[] Operators
        {
            get => (IUser[])GetValue(OperatorsProperty);
            private set => SetValue(OperatorsKey, value);
        } 

        public ICommand ResetError { get; }

        public ICommand SelectUser { get; }

        public ICommand TryLogin { get; }

        /// <summary>
        /// Maps the object to its Id when it is an IUser, with 0 as the SomeOr fallback.
        /// </summary>
        private static int GetUserId(object userObject) =>
            Some(userObject as IUser)
                .Map(user => user.Id)
                .SomeOr(0);

        private static string GetUserName(object userObject) =>
            Some(userObject as IUser)
                .Map(user => user.Name)
                .SomeOr((string) null);

        private void ExecuteResetError()
        {
            IsInErrorState = false;
        }

        /// <summary>
        /// The id is looked up only among operators and administrators, whose levels do not
        /// overlap, so at most one list can hold a given user; a match clears the error flag and
        /// becomes CurrentUser.
        /// </summary>
        private void ExecuteSelectUser(int userId)
        {
            Some(Operators
                    .Concat(Administrators)
                    .FirstOrDefault(user => user.Id == userId))
                .Do(_ =>
                {
                    IsInErrorState = false;
                })
                .Match(
                    user =>
                    {
                        CurrentUser = user;
                    });
        }

        /// <summary>
        /// Login receives the current user's id, the PIN and true; a true result clears the error
        /// and hands control back from the view, otherwise IsInErrorState is set and stays set
        /// until ResetError or a new selection clears it.
        /// </summary>
        private void ExecuteTryLoginCommand(string pinCode)
        {
            Some(CurrentUser)
                .Map(user => _userContext.Login(user.Id, pinCode, true))
                .Either(loginIsOk => loginIsOk)
                .Then
                .Match(
                    loginOk =>
                    {
                        IsInErrorState = false;

                        _view.Match(view =>
                        {
                            // The menu is unblocked before the view deactivates, undoing the
                            // blocking set when the page was shown.
                            view.IsBlocksMenu = false;
                            view.Deactivate();
                        });
                    },
                    () =>
                    {
                        IsInErrorState = true;
                    }
                );
        }

        /// <summary>
        /// Source of the token held by the most recent ShowLoginPage call; each new call cancels
        /// the previous one.
        /// </summary>
        private CancellationTokenSource _source;

        private CancellationToken GetCancellationToken()
        {
            // Cancelling the old source before replacing it makes any earlier ShowLoginPage still
            // waiting return without activating the view.
            _source?.Cancel();
            _source?.Dispose();

            _source = new CancellationTokenSource();
            return _source.Token;
        }

        /// <summary>
        /// Runs as async void because it is started from an Rx subscription; it waits for the
        /// reseter's update to finish, then shows the page.
        /// </summary>
        private async void ShowLoginPage()
        {
            var token = GetCancellationToken();
            await ResetableContextFinished(token);

            // A newer call has replaced the token while this one waited, so only the latest of
            // overlapping logout or reset events activates the view.
            if (token.IsCancellationRequested == true)
            {
                return;
            }

            if (_planInfoProvider.PlanFeatures.Value.IsFeedbackFeatureEnabled)
            {
                _view.Match(view =>
                {
                    view.IsBlocksMenu = true;
                    view.Activate();
                });
            }
        }

        private async Task ResetableContextFinished(CancellationToken token)
        {
            // Polls AtUpdateProcess every 50 ms; an update lasting 120 ms ends after about three
            // polls, roughly 150 ms.
            while (_reseterObserver.AtUpdateProcess && 
                    !token.IsCancellationRequested)
            {
                if (token.IsCancellationRequested)
                {
                    return;
                }

                try
                {
                    await Task.Delay(50, token);
                }
                catch(Exception)
                {
                    // Cancellation during Task.Delay throws, and breaking here turns that into a
                    // normal return that the caller detects through the token.
                    break;
                }
            }
        }

        private void SubscribeToUserContext(
            Model.Job.Users.IUserContext userContext, 
            IAppStateProvider appStateProvider,
            Model.Job.Users.IUserStateObserver stateObserver)
        {
            // Only true ready-state values pass, and each one rebuilds the inner subscriptions and
            // refreshes users.
            appStateProvider
                .IsInReadyState
                .Where(state => state)
                .ObserveOnDispatcher()
                .Subscribe(__ =>
                {
                    UpdateView();

                    var subscriptions = new CompositeDisposable(3);
                    // Assigning to the SerialDisposable disposes the previous group, so a repeated
                    // ready signal replaces rather than duplicates the inner subscriptions.
                    _userContextSubscription.Disposable = subscriptions;

                    // Only transitions to logged-out count; they become Unit so they can merge
                    // with the reset stream.
                    var loggedOut = userContext
                        .IsLoggedIn
                        .Where(state => !state)
                        .AsUnitObservable();

                    //Login state might be updated earlier than logici deed to react.
                    //We introduce an artificial delay to act out asynchronity.
                    _reseter.OnContextReseted 
                        .Merge(loggedOut)
                        .Delay(TimeSpan.FromSeconds(0.5))
                        .ObserveOn(Dispatcher)
                        .Subscribe(_ => ShowLoginPage())
                        .AddTo(subscriptions);

                    // User-list and user-state changes both rerun UpdateUsers on the dispatcher,
                    // because it writes dependency properties.
                    userContext
                        .OnUserListUpdated
                        .ObserveOn(Dispatcher)
                        .Subscribe(_ =>
                        {
                            UpdateUsers();
                        })
                        .AddTo(subscriptions);

                    stateObserver.UserStatesObservable.ObserveOn (Dispatcher)
                        .Subscribe (_ =>
                            {
                                UpdateUsers();
                            })
                        .AddTo(subscriptions);

                    // Fills the lists immediately instead of waiting for the first change
                    // notification.
                    UpdateUsers();
                })
                .AddTo(_subscriptions);
        }

        private void UpdateUsers()
        {
            // Supervisors are grouped with administrators; the list is sorted by name.
            Administrators = 
                _userContext
                    .Users
                    .Where(user => user.Level == PrivelegesLevel.Administrator ||
                                    user.Level == PrivelegesLevel.Supervisor)
                    .OrderBy(user => user.Name)
                    .ToArray();

            // The inner join drops users without a state record, and service users are excluded;
            // counts 9, 7, 7 for users C, B, A give C, A, B, and at most five users are kept.
            MostLogedIn =
                _userContext
                    .Users
                    .Join(
                        _stateObserver.UserStates, 
                        user => user.Id, 
                        state => state.UserId,
                        (user, state) => new { user, state }
                    )
                    .Where(c => c.user.Level != PrivelegesLevel.Service)
                    .Select(c => new { user = c.user, loginCount = c.state.UserLoginCount })
                    .OrderByDescending(ud => ud.loginCount)
                    .ThenBy(ud => ud.user.Name)
                    .Take(5)
                    .Select(ud => ud.user)
                    .ToArray();

            Operators =
                _userContext
                    .Users
                    .Where(user => user.Level == PrivelegesLevel.Operator)
                    .OrderBy(user => user.Name)
                    .ToArray();

            // The current selection is kept when its id is still present, taking the refreshed
            // object; otherwise the job context's last user is chosen, and if neither is found
            // CurrentUser becomes null, so the id reads 0.
            CurrentUser = _userContext.Users.FirstOrDefault(user => user.Id == CurrentUser?.Id) ??
                            _userContext.Users.FirstOrDefault(user => user.Id == _jobContext.LastUser?.Id);
        }

        /// <summary>
        /// Shows the view only when the feedback feature is enabled; on the UI thread the change is
        /// applied at once, otherwise it is queued with BeginInvoke.
        /// </summary>
        private void UpdateView()
        {
            _view.Match(view =>
            {
                if (Dispatcher.CheckAccess())
                {
                    action();
                }
                else
                {
                    Dispatcher.BeginInvoke(new Action(action));
                }

                void action()
                {
                    view.Visibility = _planInfoProvider.PlanFeatures.Value.IsFeedbackFeatureEnabled
                        ? Visibility.Visible
                        : Visibility.Collapsed;
                }
            });
        }

        private IUser _currentUser;

        public bool IsBound { get; set; }

        /// <summary>
        /// Fixed key for this page: "login".
        /// </summary>
        public string Key { get; } = "login";

        /// <summary>
        /// IsBound is set only when the view is an ITopMenuElement; the show subscription depends
        /// on that flag.
        /// </summary>
        public void Bind(IView view)
        {
            _view = Some(view as Model.TopMenuInterfaces.ITopMenuElement)
                .Do(_ => IsBound = true);

            if (IsBound == true)
            {
                view.OnShow
                    .ObserveOnDispatcher()
                    .Subscribe(_ =>
                    {
                        // Every time the view is shown, the current user is logged out and the
                        // lists are rebuilt from fresh data.
                        _userContext.Logout();
                        UpdateUsers();
                    })
                    .AddTo(_subscriptions);
            }

            UpdateView();
        }

        /// <summary>
        /// Activation parameters are ignored; the page needs no input to be shown.
        /// </summary>
        public void ApplyActivationParameter(object parameter) { }

        private readonly FENROREX.AppAuthModule.IPlanFeaturesProvider _planInfoProvider;

        private readonly Model.Job.Users.IUserContext _userContext;

        private readonly Model.Job.Users.IUserStateObserver _stateObserver;

        private readonly Model.Domain.AppDomain.IContextReseterObserver _reseterObserver;

        /// <summary>
        /// Holds the inner subscription group created by the latest ready signal.
        /// </summary>
        private readonly SerialDisposable _userContextSubscription =
            new SerialDisposable();

        /// <summary>
        /// The subscriptions on services that outlive this view model, ended by Dispose.
        /// </summary>
        private readonly CompositeDisposable _subscriptions = new CompositeDisposable();

        private readonly Model.Job.IJobContext _jobContext;

        private readonly Model.IContextReseter _reseter;

        /// <summary>
        /// Stays None until Bind, which makes every view-dependent Match a no-op.
        /// </summary>
        private IOption<Model.TopMenuInterfaces.ITopMenuElement> _view =
            None<Model.TopMenuInterfaces.ITopMenuElement>();

        public void Dispose()
        {
            // The inner group is ended first, then the outer subscriptions, then the last token
            // source.
            _userContextSubscription.Dispose();
            _subscriptions.Dispose();
            _source?.Dispose();
        }
    }
}
