/*
 * Keeps the job header's user, line, container, training and production-line values current for
 * binding. The constructor merges five change streams into one trigger. Each trigger runs
 * UpdateData, which rereads current values from all injected providers and writes them through
 * setters that raise PropertyChanged only when a value differs. Plan features, app readiness and
 * the resetter's update flag are only read at that time, so a change in them shows up at the next
 * trigger. Blank data falls back to localized text, and to fixed English text when that
 * translation is blank.
 */
using FENROREX.FENTEVIA.Model.Domain.AppDomain;
using FENROREX.FENTEVIA.Model.Domain.Interfaces;
using FENROREX.FENTEVIA.Model.Job.Users;
using FENROREX.FENTEVIA.Model.Job.Containers;
using System;
using System.ComponentModel;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using FENROREX.AppAuthModule;
using FENROREX.Toolkit.Wpf.Localization;
using FENROREX.Toolkit.Wpf.Toolkit;
using MoreLinq;

namespace FENROREX.FENTEVIA.Domain.JobContext
{
    public class JobStateModel : INotifyPropertyChanged, IJobStateModel
    {
        #region Fields

        private readonly IUserContext _userContext;
        private readonly IContainerContext _containerContext;
        private readonly ILineDataProvider _lineDataProvider;
        private readonly IPlanFeaturesProvider _planFeaturesProvider;
        private readonly IAppStateProvider _appStateProvider;
        private readonly IContextReseterObserver _reseterObserver;
        private readonly ILocalizationContext _localizationContext;

        private string _userName;

        private string _userKind;

        private string _lineName;

        private bool _isTrainingMode;

        private string _currentContainerName;

        private bool _isProductionLine;

        #endregion

        #region Properties

        /// <summary>
        /// True only when the plan enables the feedback feature, the app is ready and no reset
        /// update is running; a ready app in the middle of an update shows false.
        /// </summary>
        public bool IsProductionLine
        {
            get
            {
                return _isProductionLine;
            }

            set
            {
                if (value == _isProductionLine)
                {
                    return;
                }

                _isProductionLine = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Holds either the placeholder from GetContainerName or the job number and container name
        /// joined by a slash.
        /// </summary>
        public string CurrentContainerName
        {
            get
            {
                return _currentContainerName;
            }

            set
            {
                if (value == _currentContainerName)
                {
                    return;
                }

                _currentContainerName = value;
                OnPropertyChanged();
            }
        }

        public bool IsTrainingMode
        {
            get
            {
                return _isTrainingMode;
            }

            set
            {
                if (value == _isTrainingMode)
                {
                    return;
                }

                _isTrainingMode = value;
                OnPropertyChanged();
            }
        }

        public string LineName
        {
            get
            {
                return _lineName;
            }

            set
            {
                if (value == _lineName)
                {
                    return;
                }

                _lineName = value;
                OnPropertyChanged();
            }
        }

        public string UserKind
        {
            get
            {
                return _userKind;
            }

            set
            {
                if (value == _userKind)
                {
                    return;
                }

                _userKind = value;
                OnPropertyChanged();
            }
        }

        public string UserName
        {
            get
            {
                return _userName;
            }

            set
            {
                if (value == _userName)
                {
                    return;
                }

                _userName = value;
                OnPropertyChanged();
            }
        }
        #endregion

        #region Constructors

        public JobStateModel(IUserContext userContext, IContainerContext containerContext, ILineDataProvider lineDataProvider,  IPlanFeaturesProvider planFeaturesProvider, IAppStateProvider appStateProvider, IContextReseterObserver reseterObserver,ILocalizationContext localizationContext)
        {
            _userContext = userContext;
            _containerContext = containerContext;
            _lineDataProvider = lineDataProvider;
            _planFeaturesProvider = planFeaturesProvider;
            _appStateProvider = appStateProvider;
            _reseterObserver = reseterObserver;
            _localizationContext = localizationContext;

            // Each source is reduced to a payload-free signal so that streams of different element
            // types can be merged into one trigger.
            var userReceived = _userContext.CurrentUser.AsUnitObservable();
            var containerReceived = _containerContext.CurrentContainer.AsUnitObservable();
            var customerReceived = _lineDataProvider.Customer.AsUnitObservable();
            var languageReceived = _localizationContext.CurrentLanguage.AsUnitObservable();
            var lineNameReceived = _lineDataProvider.LineName.AsUnitObservable();

            // Any emission from the user, container, customer, language or line-name source reruns
            // UpdateData. A language switch therefore re-reads every localized fallback, and each
            // catalogue load that names the line shows its name. No other source refreshes the
            // header.
            userReceived
                .Merge(containerReceived)
                .Merge(customerReceived)
                .Merge(languageReceived)
                .Merge(lineNameReceived)
                .Subscribe(_ => UpdateData());
        }
        #endregion
        #region Event Methods

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
        #region Methods

        private void UpdateData()
        {
            IsProductionLine = _planFeaturesProvider.PlanFeatures.Value.IsFeedbackFeatureEnabled 
                && _appStateProvider.IsInReadyState.Value && !_reseterObserver.AtUpdateProcess;
            
            // The current user value is passed as is, so privileges are looked up even when no
            // user is set.
            IsTrainingMode = _userContext.GetUserPrivelegesState(_userContext.CurrentUser.Value).PerformsTrainingMode;

            // A missing line name becomes an empty string, and the LineName setter treats it as a
            // value distinct from null.
            LineName = _lineDataProvider.LineName.Value ?? string.Empty;

            // A set user's Level text is used; with no user, the localized unknown-kind string is
            // used, or the literal Unknown when that translation is blank.
            var unknownTranslation = _localizationContext.GetLocalizedString("FENTEVIA.Loc.JobState.UnknownUserKind");
            UserKind = _userContext.CurrentUser.Value?.Level.ToString()
                ??(string.IsNullOrWhiteSpace(unknownTranslation) ? "Unknown" : unknownTranslation);
            
            var userNotLoggedInString = _localizationContext.GetLocalizedString("FENTEVIA.Loc.JobState.UserNotLoggedIn");

            // A user whose name is blank or whitespace counts as not logged in and gets the same
            // fallback text as no user at all.
            UserName = string.IsNullOrWhiteSpace(_userContext.CurrentUser.Value?.Name)
                ? (string.IsNullOrWhiteSpace(userNotLoggedInString) ? "Not Logged in" : userNotLoggedInString)
                : _userContext.CurrentUser.Value.Name;

            CurrentContainerName = GetContainerName();
        }

        private string GetContainerName()
        {
            var currentContainer = _containerContext.CurrentContainer.Value;
            
            // A container with a zero or negative Id is treated the same as no container and gets
            // the placeholder.
            if(currentContainer == null || currentContainer.Id <= 0)
            {
                var translation = _localizationContext.GetLocalizedString("FENTEVIA.Loc.JobState.JobNotSelected");

                if (!string.IsNullOrWhiteSpace(translation))
                {
                    return translation;
                }

                return "Job number / Container name";
            }
            
            // Parts are joined only when present: job J42 with name Box A gives J42 / Box A, and a
            // blank job number gives just Box A. A container with both parts blank gives an empty
            // string rather than the placeholder.
            var jobNameBuilder = new StringBuilder();

            if (!string.IsNullOrWhiteSpace(currentContainer.JobNumber))
            {
                jobNameBuilder.Append(currentContainer.JobNumber);
            }

            if (!string.IsNullOrWhiteSpace(currentContainer.JobNumber) && !string.IsNullOrWhiteSpace(currentContainer.Name))
            {
                jobNameBuilder.Append(" / ");
            }

            if(!string.IsNullOrWhiteSpace(currentContainer.Name))
            {
                jobNameBuilder.Append(currentContainer.Name);
            }

            return jobNameBuilder.ToString();
        }

        /// <summary>
        /// Virtual so derived classes can hook notifications; CallerMemberName supplies the name of
        /// the property whose setter called it.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
