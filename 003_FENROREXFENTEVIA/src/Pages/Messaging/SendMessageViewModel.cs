/*
 * View model for a feedback message page that moves through Ready, Conformation, Sending and then
 * Success or Error. Sending a text stores it and asks for confirmation. Reject returns to Ready,
 * while Accept sets Sending and runs the send on the thread pool. The send snapshots the message,
 * delivers it through the messenger (or simulates it when the plan's feedback feature is off) and
 * reports through SetSentState. An activation parameter carrying a defect turns the page into a
 * new-solution message and activates the view. Closing or hiding the view resets everything, and
 * _stateLock keeps that reset apart from the end of a send.
 */
using System;
using System.ComponentModel;
using System.Reactive;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using FantasyNet;
using FENROREX.AppAuthModule;
using FENROREX.FENTEVIA.Model.Domain.AppDomain;
using FENROREX.FENTEVIA.Model.Domain.Interfaces;
using FENROREX.FENTEVIA.Model.Job;
using FENROREX.FENTEVIA.Model.Messaging;
using FENROREX.FENTEVIA.Model.TopMenuInterfaces;
using FENROREX.FENTEVIA.Model.View;
using FENROREX.Toolkit.Rx;
using FENROREX.Toolkit.Wpf;
using NLog;
using static FantasyNet.Fp;

namespace FENROREX.FENTEVIA.Pages.Messaging
{
    public class SendMessageViewModel : INotifyPropertyChanged, IViewModel
    {
        /// <summary>
        /// Shared no-op so _onMessageSent is never null; it is restored when a send starts and on
        /// every reset.
        /// </summary>
        private static readonly Action DefaultCallback = () => { };
        private static readonly Logger Logger = LogManager.GetLogger("MessageSenderView");
        private readonly IJobContext _jobContext;
        private readonly ILineDataProvider _lineDataProvider;
        private readonly IMessenger _messenger;
        private readonly IPlanFeaturesProvider _planInfoProvider;
        /// <summary>
        /// Defect name used in the message header; it is empty after a reset.
        /// </summary>
        private string _defectName;

        private bool _isNewSolutionMessage;
        private string _lastMessage;
        private Action _onMessageSent = DefaultCallback;
        /// <summary>
        /// Held by a reset and by the end of a send, which run on different threads.
        /// </summary>
        private readonly object _stateLock = new object();
        /// <summary>
        /// 0 means no process: the message is then sent without the process and defect header.
        /// </summary>
        private int _processId;
        /// <summary>
        /// None until Bind, so every _view.Match before binding does nothing.
        /// </summary>
        private IOption<ITopMenuElement> _view = None<ITopMenuElement>();

        private SendMessageViewState _viewState;

        public SendMessageViewModel(
            IMessenger messenger,
            IJobContext jobContext,
            ILineDataProvider lineDataProvider,
            IPlanFeaturesProvider planInfoProvider)
        {
            _messenger = messenger;
            _jobContext = jobContext;
            _lineDataProvider = lineDataProvider;
            _planInfoProvider = planInfoProvider;

            SendMessage = ReactiveCommand.Create<string>(ExecuteSendMessageCommand);
            RejectConfirmation = ReactiveCommand.Create(ExecuteRejectConfirmationCommand);
            AcceptConfirmation = ReactiveCommand.Create(ExecuteAcceptConfirmationCommand);
            Close = ReactiveCommand.Create(ExecuteCloseCommand);

            // Menu visibility is recomputed on each customer emission. Before Bind this has no
            // effect because _view is still None.
            lineDataProvider.Customer.Subscribe(_ => { UpdateTopMenuVisibility(); });
        }

        public ICommand AcceptConfirmation { get; }

        public ICommand Close { get; }

        public string DefectName
        {
            get => _defectName;
            set
            {
                if (value == _defectName) return;
                _defectName = value;
                OnPropertyChanged();
            }
        }

        public bool IsNewSolutionMessage
        {
            get => _isNewSolutionMessage;
            set
            {
                if (value == _isNewSolutionMessage) return;
                _isNewSolutionMessage = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Falls back to true when no privileges are loaded, so the message is then flagged as
        /// training.
        /// </summary>
        public bool IsTraining => _jobContext.UserContext.Priveleges.Value?.PerformsTrainingMode ?? true;

        /// <summary>
        /// 0 when no container is current; UserId below uses the same fallback.
        /// </summary>
        public int JobContainerId => _jobContext.ContainerContext.CurrentContainer.Value?.Id ?? 0;

        public string LastMessage
        {
            get => _lastMessage;
            set
            {
                if (value == _lastMessage) return;
                _lastMessage = value;
                OnPropertyChanged();
            }
        }

        public int LineId => _lineDataProvider.LineId.Value;

        public int ProcessId
        {
            get => _processId;
            set
            {
                if (value == _processId) return;
                _processId = value;
                OnPropertyChanged();
            }
        }

        private bool IsMenuButtonVisible => _planInfoProvider.PlanFeatures.Value.IsFeedbackFeatureEnabled;

        public ICommand RejectConfirmation { get; }

        public ICommand SendMessage { get; }

        public int UserId => _jobContext.UserContext.CurrentUser.Value?.Id ?? 0;

        public SendMessageViewState ViewState
        {
            get => _viewState;
            set
            {
                if (value == _viewState) return;
                _viewState = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Set at the end of Bind.
        /// </summary>
        public bool IsBound { get; set; }

        public string Key => "send_message";

        public void ApplyActivationParameter(object parameter)
        {
            // The parameter is cast with as, and IsBound feeds the condition of this chain.
            // Whether ApplyParameter runs therefore depends on Bind having completed.
            Fp.Either(Some(parameter as IViewModelParameter<NewSolutionFeedbackParameters>), _ => IsBound)
                .Then.Match(param => { ApplyParameter(param.Parameter); });
        }

        /// <summary>
        /// _view is set before UpdateTopMenuVisibility so that the visibility is applied to this
        /// view. Every later hide of the view resets the page state.
        /// </summary>
        public void Bind(IView view)
        {
            _view = Some(view as ITopMenuElement);

            UpdateTopMenuVisibility();
            view.OnHide.Subscribe(_ => { ResetState(); });
            IsBound = true;
        }

        /// <summary>
        /// Defect must be non-null. A missing callback is replaced with the no-op so the send can
        /// invoke it without a check.
        /// </summary>
        private void ApplyParameter(NewSolutionFeedbackParameters parameter)
        {
            ProcessId = parameter.Defect.ProcessId;
            DefectName = parameter.Defect.Name;
            _onMessageSent = parameter.OnMessageSentCallback ?? DefaultCallback;
            IsNewSolutionMessage = true;
            _view.Match(view => view.Activate());
        }

        private async Task BeginSendProcess()
        {
            // Snapshot first: LastMessage is cleared straight away, and later edits must not
            // change what gets sent. The callback is taken with it, so a reset during the send
            // cannot drop it.
            var (messageStr, processId, defectName, onMessageSent) = (LastMessage, ProcessId, DefectName, _onMessageSent);
            LastMessage = string.Empty;
            _onMessageSent = DefaultCallback;

            // ConstructAndSendMessage reports a messenger failure as Err, which becomes the Error
            // state below.
            var result = await ConstructAndSendMessage(messageStr, processId, defectName);
            result.Match(
                _ => { SetSentState(SendMessageViewState.Success, onMessageSent); },
                _ => { SetSentState(SendMessageViewState.Error, onMessageSent); });
        }

        /// <summary>
        /// When feedback is disabled, nothing is sent: after 500 ms it returns Ok, so the page
        /// still shows Success. Otherwise a non-zero processId adds a header; for example, process
        /// 2, defect "X" and text "hi" give "Process: Press &amp; Blow\nDefect Name: X\nhi".
        /// </summary>
        private async Task<IResult<object>> ConstructAndSendMessage(string messageStr, int processId, string defectName)
        {
            if (!_planInfoProvider.PlanFeatures.Value.IsFeedbackFeatureEnabled)
            {
                await Task.Delay(500);
                Logger.Info("Simulation of send message performed. Reason: in demo mode.");
                return Ok();
            }

            var message = new UserMessage(
                processId == 0
                    ? messageStr
                    : $"Process: {GetProcessName(processId)}\nDefect Name: {defectName}\n{messageStr}",
                LineId,
                JobContainerId,
                UserId,
                IsTraining);

            try
            {
                await _messenger.SendMessage(message);
                Logger.Info("Message sent.");
                return Ok();
            }
            catch (Exception ex)
            {
                return Err(ex);
            }
        }

        /// <summary>
        /// Ids 1 to 3 have names and any other id gives "Unknown process". It is only called with a
        /// non-zero id.
        /// </summary>
        private string GetProcessName(int processId)
        {
            switch (processId)
            {
                case 1:
                    return "Blow & Blow";
                case 2:
                    return "Press & Blow";
                case 3:
                    return "Narrow Neck Press & Blow";
                default:
                    return "Unknown process";
            }
        }

        /// <summary>
        /// Sending is set before the task starts so the check in SetSentState can match. The task
        /// is not awaited, and its outcome arrives later through SetSentState on a pool thread.
        /// </summary>
        private void ExecuteAcceptConfirmationCommand()
        {
            ViewState = SendMessageViewState.Sending;
            Task.Run(BeginSendProcess);
        }

        /// <summary>
        /// OnHide also triggers ResetState, so it may run twice here; that is harmless because it
        /// only assigns fixed values.
        /// </summary>
        private void ExecuteCloseCommand()
        {
            _view.Match(view => view.Deactivate());
            ResetState();
        }

        /// <summary>
        /// LastMessage is kept, so the text survives a rejected confirmation.
        /// </summary>
        private void ExecuteRejectConfirmationCommand()
        {
            ViewState = SendMessageViewState.Ready;
        }

        /// <summary>
        /// Conformation waits for AcceptConfirmation or RejectConfirmation.
        /// </summary>
        private void ExecuteSendMessageCommand(string message)
        {
            LastMessage = message;
            ViewState = SendMessageViewState.Conformation;
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The lock keeps these assignments from interleaving with the Sending check in
        /// SetSentState. PropertyChanged fires for each field that changes, on whichever thread
        /// runs the reset.
        /// </summary>
        private void ResetState()
        {
            lock (_stateLock)
            {
                ProcessId = 0;
                LastMessage = string.Empty;
                DefectName = string.Empty;
                ViewState = SendMessageViewState.Ready;
                IsNewSolutionMessage = false;
                _onMessageSent = DefaultCallback;
            }
        }

        /// <summary>
        /// The result is shown only while the page still shows Sending: a page reset during the
        /// send stays reset. The send's own callback is invoked either way, once; a later general
        /// message cannot trigger it.
        /// </summary>
        private void SetSentState(SendMessageViewState state, Action onMessageSent)
        {
            lock (_stateLock)
            {
                if (ViewState == SendMessageViewState.Sending)
                    SetState(state);
            }

            onMessageSent();
        }

        private void SetState(SendMessageViewState state)
        {
            ViewState = state;
        }

        /// <summary>
        /// Visible when the plan enables the feedback feature and Collapsed otherwise; it has no
        /// effect before Bind.
        /// </summary>
        private void UpdateTopMenuVisibility()
        {
            _view.Match(view => { view.Visibility = IsMenuButtonVisible ? Visibility.Visible : Visibility.Collapsed; });
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
