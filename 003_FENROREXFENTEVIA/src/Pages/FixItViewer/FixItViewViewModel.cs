/*
 * Shows a defect's fix-it steps one at a time, wrapping at either end, and lets the user send
 * feedback on a proposed new solution. Activation loads the steps and the defect for an (int, int)
 * key from the data layer and copies the steps into _internalSteps. That copy is reconciled by
 * FixStepId whenever the live collection changes. Navigation and reconciliation both end in
 * UpdateView, which sets the dependency properties the view binds to. The question commands move
 * FixItViewerState between the step, question, sending and result screens, sending a FixItMessage
 * unless the user is in training mode, where sending is only simulated.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using FantasyNet;
using FENROREX.AppAuthModule;
using FENROREX.FENTEVIA.Model.DefectDataLayer;
using FENROREX.FENTEVIA.Model.Domain.Interfaces;
using FENROREX.FENTEVIA.Model.Job;
using FENROREX.FENTEVIA.Model.Languages;
using FENROREX.FENTEVIA.Model.Messaging;
using FENROREX.FENTEVIA.Model.View;
using FENROREX.FENTEVIA.Pages.FixItViewer;
using FENROREX.FENTEVIA.Pages.Messaging;
using FENROREX.Toolkit.Rx;
using FENROREX.Toolkit.Wpf;
using FENROREX.Toolkit.Wpf.Localization;
using MoreLinq;
using static FantasyNet.Fp;

namespace FENROREX.FENTEVIA.Pages.FixItViewer
{
    /// <summary>
    /// Derives from DependencyObject, so its state lives in dependency properties that must be set
    /// on the object's dispatcher thread; RunOnDispatcherThread and ObserveOn(Dispatcher) ensure
    /// this for callbacks arriving from other threads.
    /// </summary>
    public sealed class FixItViewViewModel
        : DependencyObject, IViewModel, IDisposable
    {
        private readonly ISessionProvider _sessionProvider;
        private readonly IDataLayer _dataLayer;
        private readonly List<IFixItStep> _internalSteps = new List<IFixItStep>();
        private readonly IJobContext _jobContext;
        private readonly IContentLanguageProvider _languageProvider;
        private readonly IMessenger _messenger;

        /// <summary>
        /// Holds the change subscription of the current activation; assigning a new one in
        /// UpdateViewModel disposes the previous one, and Dispose releases the last.
        /// </summary>
        private readonly SerialDisposable _currentView =
            new SerialDisposable();

        /// <summary>
        /// Result of the last feedback send shown on the result screen; Unknown while sending or
        /// before any send.
        /// </summary>
        public static readonly DependencyProperty FeedbackSendStateProperty =
            DependencyProperty.Register(
                nameof(FeedbackSendState), typeof(FixItFeedbackSendResult), typeof(FixItViewViewModel),
                new PropertyMetadata(FixItFeedbackSendResult.Unknown));

        public static readonly DependencyProperty FixItStepKindProperty = DependencyProperty.Register(
            nameof(FixItStepKind),
            typeof(FixItStepKind),
            typeof(FixItViewViewModel),
            new PropertyMetadata(default(FixItStepKind)));

        public static readonly DependencyProperty FixItStepNumberProperty = DependencyProperty.Register(
            nameof(FixItStepNumber),
            typeof(int),
            typeof(FixItViewViewModel),
            new PropertyMetadata(default(int)));

        public static readonly DependencyProperty FixItViewerStateProperty = DependencyProperty.Register(
            nameof(FixItViewerState),
            typeof(FixItViewerState),
            typeof(FixItViewViewModel),
            new PropertyMetadata(FixItViewerState.ViewFixIt));

        public static readonly DependencyProperty LangFlowDirectionProperty = DependencyProperty.Register(
            nameof(LangFlowDirection),
            typeof(FlowDirection),
            typeof(FixItViewViewModel),
            new PropertyMetadata(FlowDirection.LeftToRight));

        public static readonly DependencyProperty SendMessageParameterProperty = DependencyProperty.Register(
            nameof(SendMessageParameter),
            typeof(IViewModelParameter<NewSolutionFeedbackParameters>),
            typeof(FixItViewViewModel),
            new PropertyMetadata(default(
                IViewModelParameter<NewSolutionFeedbackParameters>)));

        public static readonly DependencyProperty StepTextProperty = DependencyProperty.Register(
            nameof(StepText),
            typeof(ObservableCollection<Inline>),
            typeof(FixItViewViewModel),
            new PropertyMetadata(default(ObservableCollection<Inline>)));

        /// <summary>
        /// Index into _internalSteps of the step on screen, kept in range by RepeatIndex.
        /// </summary>
        private int _currentIdx;

        /// <summary>
        /// Live step collection of the current activation, against which UpdateCurrentView
        /// reconciles _internalSteps.
        /// </summary>
        private IReadOnlyReactiveCollection<IFixItStep> _fixItHolder;
        /// <summary>
        /// Send action handed to the send-message page for a new-solution question; null when no
        /// such send is pending.
        /// </summary>
        private Action _onSendMessageCallback;

        /// <summary>
        /// Dependencies are only stored here; nothing is loaded until ApplyActivationParameter
        /// runs.
        /// </summary>
        public FixItViewViewModel(IDataLayer dataLayer, IMessenger messenger, IJobContext jobContext,
            ISessionProvider sessionProvider,
            IContentLanguageProvider languageProvider)
        {
            _dataLayer = dataLayer;
            _messenger = messenger;
            _jobContext = jobContext;
            _sessionProvider = sessionProvider;
            _languageProvider = languageProvider;
            QuestionAnwerNo = ReactiveCommand.Create(ExecuteQuestionAnswerNoCommand);
            QuestionAnswerYes = ReactiveCommand.CreateFromTask(ExecuteQuestionAnswerYesCommand);
            AskQuestion = ReactiveCommand.Create(ExecuteAskQuestionCommand);
            ShowNextFixStep = ReactiveCommand.Create(ExecuteShowNextFixStepCommand);
            ShowPrevFixStep = ReactiveCommand.Create(ExecutePrevFixStepCommand);
        }

        public ICommand AskQuestion { get; }

        public FixItStepKind FixItStepKind
        {
            get { return (FixItStepKind) GetValue(FixItStepKindProperty); }
            set { SetValue(FixItStepKindProperty, value); }
        }

        public int FixItStepNumber
        {
            get { return (int) GetValue(FixItStepNumberProperty); }
            set { SetValue(FixItStepNumberProperty, value); }
        }

        public FixItViewerState FixItViewerState
        {
            get { return (FixItViewerState) GetValue(FixItViewerStateProperty); }
            set { SetValue(FixItViewerStateProperty, value); }
        }

        public ICommand QuestionAnswerYes { get; }

        public ICommand QuestionAnwerNo { get; }

        public ICommand ShowNextFixStep { get; }

        public ICommand ShowPrevFixStep { get; }

        public ObservableCollection<Inline> StepText
        {
            get { return (ObservableCollection<Inline>) GetValue(StepTextProperty); }
            set { SetValue(StepTextProperty, value); }
        }

        /// <summary>
        /// Feedback is sent for real only outside training mode.
        /// </summary>
        private bool CanSendFeedback()
        {
            return !IsTrainingMode();
        }

        /// <summary>
        /// Builds the message for the step at _currentIdx, so it needs a non-empty step list and
        /// current container, session and user values; the session's LineId is narrowed to int.
        /// </summary>
        private IMessage ConstructFeedbackMessage()
        {
            var internalStep = _internalSteps[_currentIdx];
            var isInTrainingMode = IsTrainingMode();
            return new FixItMessage(internalStep, _jobContext.ContainerContext.CurrentContainer.Value.Id,
                (int)_sessionProvider.Session.Value.Session.LineId,
                _jobContext.UserContext.CurrentUser.Value.Id, isInTrainingMode);
        }

        /// <summary>
        /// For a new-solution step outside training mode, the message is built now, so it refers to
        /// the step shown when the question was asked, and its send is wrapped in a callback stored
        /// on SendMessageParameter for the send-message page to invoke. The question screen is
        /// shown in every case.
        /// </summary>
        private void ExecuteAskQuestionCommand()
        {
            if (CanSendFeedback())
            {
                if (FixItStepKind == FixItStepKind.FixItNewSolution)
                {
                    var message = ConstructFeedbackMessage();
                    _onSendMessageCallback = () =>
                    {
                        // A failed send shows Error on this page instead of surfacing through Rx's
                        // default error path.
                        _messenger.SendMessage(message)
                            .Subscribe(_ => { }, _ => { SwitchToSendResultState(FixItFeedbackSendResult.Error); }, () => { });
                    };
                    SendMessageParameter.Parameter.OnMessageSentCallback = _onSendMessageCallback;
                }
            }

            FixItViewerState = FixItViewerState.ViewQuestion;
        }

        /// <summary>
        /// Moves back one step; from the first step RepeatIndex wraps to the last.
        /// </summary>
        private void ExecutePrevFixStepCommand()
        {
            var newIdx = _currentIdx - 1;
            NavigateToStep(newIdx);
        }

        /// <summary>
        /// Drops any pending send callback, both locally and on the page parameter, and returns to
        /// the step screen.
        /// </summary>
        private void ExecuteQuestionAnswerNoCommand()
        {
            _onSendMessageCallback = null;
            SendMessageParameter.Parameter.OnMessageSentCallback = null;
            FixItViewerState = FixItViewerState.ViewFixIt;
        }

        /// <summary>
        /// In training mode the send is simulated and always ends in Ok. Otherwise the real message
        /// is sent, and its first value or an error sets the result screen; SwitchToSendResultState
        /// marshals that to the dispatcher, since the Rx callbacks may run on another thread.
        /// </summary>
        private async Task ExecuteQuestionAnswerYesCommand()
        {
            if (!CanSendFeedback())
            {
                await SimulateSendProcess();
            }
            else
            {
                var message = ConstructFeedbackMessage();
                _messenger
                    .SendMessage(message)
                    .Subscribe(_ => { SwitchToSendResultState(FixItFeedbackSendResult.Ok); },
                        _ => { SwitchToSendResultState(FixItFeedbackSendResult.Error); });
            }
        }

        private void ExecuteShowNextFixStepCommand()
        {
            var newIdx = _currentIdx + 1;
            NavigateToStep(newIdx);
        }

        /// <summary>
        /// Missing privileges count as training mode, so no real feedback is sent then.
        /// </summary>
        private bool IsTrainingMode()
        {
            return _jobContext.UserContext.Priveleges.Value?.PerformsTrainingMode ?? true;
        }

        /// <summary>
        /// With no steps this returns without touching the view, leaving the current screen as it
        /// is.
        /// </summary>
        private void NavigateToStep(int stepIdx)
        {
            if (_internalSteps.Count == 0)
            {
                return;
            }

            var idx = RepeatIndex(stepIdx);
            var nextStep = _internalSteps[idx];
            UpdateView(idx, nextStep);
        }

        /// <summary>
        /// Wraps an out-of-range index to the opposite end rather than taking a modulo: with 3
        /// steps, -1 becomes 2, 3 becomes 0, and 7 also becomes 0.
        /// </summary>
        private int RepeatIndex(int stepIdx)
        {
            if (stepIdx < 0)
            {
                return _internalSteps.Count - 1;
            }

            if (stepIdx >= _internalSteps.Count)
            {
                return 0;
            }

            return stepIdx;
        }

        /// <summary>
        /// CheckAccess is true on the dispatcher thread, where the action runs at once; elsewhere
        /// BeginInvoke queues it, so the change may land after this method returns.
        /// </summary>
        private void RunOnDispatcherThread(Action action)
        {
            if (CheckAccess())
            {
                action();
            }
            else
            {
                Dispatcher.BeginInvoke(action);
            }
        }

        /// <summary>
        /// Shows the sending screen for half a second and then reports Ok, so training mode goes
        /// through the same screens as a real send.
        /// </summary>
        private async Task SimulateSendProcess()
        {
            SwitchToSendingState();
            await Task.Delay(TimeSpan.FromSeconds(0.5));
            SwitchToSendResultState(FixItFeedbackSendResult.Ok);
        }

        private void SwitchToSendingState()
        {
            RunOnDispatcherThread(() =>
            {
                FixItViewerState = FixItViewerState.ViewSending;
                FeedbackSendState = FixItFeedbackSendResult.Unknown;
            });
        }

        private void SwitchToSendResultState(FixItFeedbackSendResult result)
        {
            RunOnDispatcherThread(() =>
            {
                FixItViewerState = FixItViewerState.ViewSendResult;
                FeedbackSendState = result;
            });
        }

        public FixItFeedbackSendResult FeedbackSendState
        {
            get { return (FixItFeedbackSendResult) GetValue(FeedbackSendStateProperty); }
            set { SetValue(FeedbackSendStateProperty, value); }
        }

        public bool IsBound => true;

        public string Key => "fix_it";

        public FlowDirection LangFlowDirection
        {
            get { return (FlowDirection) GetValue(LangFlowDirectionProperty); }
            set { SetValue(LangFlowDirectionProperty, value); }
        }

        public IViewModelParameter<NewSolutionFeedbackParameters> SendMessageParameter
        {
            get { return (IViewModelParameter<NewSolutionFeedbackParameters>) GetValue(SendMessageParameterProperty); }
            set { SetValue(SendMessageParameterProperty, value); }
        }

        /// <summary>
        /// The cast gives null for any other parameter type; the Option's Map and Match pass the
        /// (int, int) payload to UpdateViewModel.
        /// </summary>
        public void ApplyActivationParameter(object parameter) =>
            Some(parameter as IViewModelParameter<ValueTuple<int, int>>)
                .Map(p => p.Parameter).Match(UpdateViewModel);

        /// <summary>
        /// Binding through this method is not supported.
        /// </summary>
        public void Bind(IView view) => throw new NotSupportedException();

        /// <summary>
        /// Reconciles _internalSteps with the live collection by FixStepId while keeping their
        /// order: entries whose id is gone are removed, survivors are replaced with the current
        /// instances, and ids not yet present are appended. Example: local [A, B, C] against source
        /// [A, C, D] removes B, leaving [A, C], then appends D to give [A, C, D].
        /// </summary>
        private void UpdateCurrentView()
        {
            // The source of the current activation, so steps added to an empty list show too.
            var steps = _fixItHolder;

            // Walking backwards keeps RemoveAt from shifting entries that have not been visited
            // yet.
            for (var i = _internalSteps.Count - 1; i >= 0; i--)
            {
                var internalStep = _internalSteps[i];
                var newStep = steps.FirstOrDefault(s => s.FixStepId == internalStep.FixStepId);

                if (newStep == null)
                {
                    _internalSteps.RemoveAt(i);
                }
                else
                {
                    _internalSteps[i] = newStep;
                }
            }

            // Appending is only tried when the source has more items than were kept; DistinctBy
            // stops a duplicated id in the source from being added twice.
            if (steps.Count > _internalSteps.Count)
            {
                var newSteps = steps
                    .DistinctBy(step => step.FixStepId)
                    .Where(step => _internalSteps.All(existing => existing.FixStepId != step.FixStepId))
                    .ToList();
                foreach (var newStep in newSteps)
                {
                    _internalSteps.Add(newStep);
                }
            }

            // The old index is wrapped again because removals may have shortened the list.
            NavigateToStep(RepeatIndex(_currentIdx));
        }

        /// <summary>
        /// Splits on '\n' into Runs separated by LineBreaks: "a\nb" gives Run a, LineBreak, Run b,
        /// and text without a newline gives a single Run.
        /// </summary>
        private void UpdateFixItText(string text)
        {
            var inlines = new ObservableCollection<Inline>();
            var lines = text.Split('\n');
            for (var i = 0; i < lines.Length; i++)
            {
                var line = lines[i];
                inlines.Add(new Run(line));
                if (i < lines.Length - 1)
                {
                    inlines.Add(new LineBreak());
                }
            }

            // A new collection is assigned instead of editing the old one, so bindings see a
            // single property change.
            StepText = inlines;
        }

        /// <summary>
        /// Step order 0 marks the new-solution step, the only kind for which AskQuestion prepares a
        /// send callback. Any navigation returns the viewer to the step screen, and FixItStepNumber
        /// carries the zero-based index.
        /// </summary>
        private void UpdateView(int idx, IFixItStep currentStep)
        {
            _currentIdx = idx;
            FixItStepKind = currentStep.StepOrder == 0
                ? FixItStepKind.FixItNewSolution
                : FixItStepKind.FixItStep;
            UpdateFixItText(currentStep.Text);

            FixItViewerState = FixItViewerState.ViewFixIt;
            FixItStepNumber = idx;
        }

        /// <summary>
        /// Item1 and Item2 select the steps and the defect; Item2 is also matched against a
        /// language Lcid to choose the text flow direction.
        /// </summary>
        private void UpdateViewModel(ValueTuple<int, int> parameter)
        {
            _fixItHolder = _dataLayer.GetFixItSteps(parameter.Item1, parameter.Item2);
            // Throttle collapses bursts of changes within 0.1 s into one reconciliation, and
            // ObserveOn moves it to the dispatcher because it sets dependency properties.
            _currentView.Disposable = _fixItHolder
                .ObserveAnyChange()
                .Throttle(TimeSpan.FromSeconds(0.1))
                .ObserveOn(Dispatcher)
                .Subscribe(_ => { UpdateCurrentView(); });

            // Cleared before the defect arrives; the subscription reads the field only when it
            // runs, so only a callback set by then reaches the parameters.
            _onSendMessageCallback = null;
            // Take(1) uses only the first defect value, and SendMessageParameter stays unset until
            // that value arrives.
            _dataLayer
                .GetDefect(parameter.Item1, parameter.Item2)
                .Take(1)
                .ObserveOn(Dispatcher)
                .Subscribe(defect =>
                {
                    var feedbackParameters = new NewSolutionFeedbackParameters
                    {
                        Defect = defect,
                        OnMessageSentCallback = _onSendMessageCallback
                    };

                    SendMessageParameter = new OpenPageParameters<NewSolutionFeedbackParameters>
                    {
                        Parameter = feedbackParameters,
                        ViewUriKey = "FENTEVIA.Keys.SendMessagePage"
                    };

                    var currentLanguage = _languageProvider.ContentLanguages.Value?
                        .FirstOrDefault(lang => lang.Lcid == parameter.Item2);
                    // Right-to-left is used only when the language is found and flagged as
                    // right-to-left; a missing list or language falls back to left-to-right.
                    LangFlowDirection = currentLanguage?.IsRightToLeftOriented == true
                        ? FlowDirection.RightToLeft
                        : FlowDirection.LeftToRight;
                });

            // Fills the copy synchronously from the collection's current contents, so steps appear
            // without waiting for a change notification.
            _internalSteps.Clear();
            _internalSteps.AddRange(_fixItHolder);
            // Opens at index 1, the second step; with a single step RepeatIndex wraps 1 to 0, and
            // with none nothing is shown.
            NavigateToStep(RepeatIndex(1));
        }

        /// <summary>
        /// Releases only the change subscription; the defect subscription ends by itself after its
        /// first value.
        /// </summary>
        public void Dispose()
        {
            _currentView.Dispose();
        }
    }
}
