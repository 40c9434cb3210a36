/*
 * Shows the licence the auth service publishes and checks a key entered on the panel. The
 * constructor subscribes to the service's Current and PlanFeatures streams on the dispatcher: each
 * licence rewrites PlanName, LicenseKey, CreatedDate and NextPayment, and each features value
 * rewrites IsDemoMode. CheckLicenseKey hands the key to the service and shows the answer's text in
 * CheckResult, and Bind clears that text at each showing of the view.
 */
using System;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;
using FENROREX.AppAuth.AuthInfo;
using FENROREX.AppAuthModule;
using FENROREX.AppAuthModule.Information;
using FENROREX.Toolkit.Rx;
using FENROREX.Toolkit.Wpf;

namespace FENROREX.FENTEVIA.Pages.License
{
    /// <summary>
    /// View model for the licence panel: the current licence as the auth module reports it, and
    /// the check of a licence key entered on the panel.
    /// </summary>
    public sealed class LicenseInfoViewModel : DependencyObject, IViewModel
    {
        /// <summary>
        /// The subscriptions start here rather than in Bind, so the properties follow the service
        /// from construction on. ObserveOnDispatcher takes the dispatcher of the subscribing
        /// thread, the one that creates this DependencyObject, whose SetValue must run there.
        /// </summary>
        public LicenseInfoViewModel(IAppAuthService authService)
        {
            _authService = authService;

            _authService.Current
                .ObserveOnDispatcher()
                .Subscribe(UpdateLicense);

            _authService.PlanFeatures
                .ObserveOnDispatcher()
                .Subscribe(UpdatePlanFeatures);

            CheckLicenseKey = ReactiveCommand.Create<string>(ExecuteCheckLicenseKey);
        }

        public static readonly DependencyProperty PlanNameProperty =
            DependencyProperty.Register(
              "PlanName",
              typeof(string),
              typeof(LicenseInfoViewModel),
              new PropertyMetadata(null));

        public static readonly DependencyProperty LicenseKeyProperty =
            DependencyProperty.Register(
              "LicenseKey",
              typeof(string),
              typeof(LicenseInfoViewModel),
              new PropertyMetadata(null));

        /// <summary>
        /// Reads as DateTime.MinValue until the first licence arrives; the same holds for
        /// NextPayment.
        /// </summary>
        public static readonly DependencyProperty CreatedDateProperty =
            DependencyProperty.Register(
              "CreatedDate",
              typeof(DateTime),
              typeof(LicenseInfoViewModel),
              new PropertyMetadata(default(DateTime)));

        public static readonly DependencyProperty NextPaymentProperty =
            DependencyProperty.Register(
              "NextPayment",
              typeof(DateTime),
              typeof(LicenseInfoViewModel),
              new PropertyMetadata(default(DateTime)));

        /// <summary>
        /// False until the service publishes plan features.
        /// </summary>
        public static readonly DependencyProperty IsDemoModeProperty =
            DependencyProperty.Register(
              "IsDemoMode",
              typeof(bool),
              typeof(LicenseInfoViewModel),
              new PropertyMetadata(false));

        public static readonly DependencyProperty CheckResultProperty =
            DependencyProperty.Register(
              "CheckResult",
              typeof(string),
              typeof(LicenseInfoViewModel),
              new PropertyMetadata(null));

        public string PlanName
        {
            get => (string)GetValue(PlanNameProperty);
            private set => SetValue(PlanNameProperty, value);
        }

        public string LicenseKey
        {
            get => (string)GetValue(LicenseKeyProperty);
            private set => SetValue(LicenseKeyProperty, value);
        }

        public DateTime CreatedDate
        {
            get => (DateTime)GetValue(CreatedDateProperty);
            private set => SetValue(CreatedDateProperty, value);
        }

        public DateTime NextPayment
        {
            get => (DateTime)GetValue(NextPaymentProperty);
            private set => SetValue(NextPaymentProperty, value);
        }

        public bool IsDemoMode
        {
            get => (bool)GetValue(IsDemoModeProperty);
            private set => SetValue(IsDemoModeProperty, value);
        }

        /// <summary>
        /// The engine's answer to the last key check; null until a key is checked.
        /// </summary>
        public string CheckResult
        {
            get => (string)GetValue(CheckResultProperty);
            private set => SetValue(CheckResultProperty, value);
        }

        public ICommand CheckLicenseKey { get; }

        public bool IsBound { get; set; }

        public string Key { get; } = "license_info";

        /// <summary>
        /// Each call adds one more OnShow subscription.
        /// </summary>
        public void Bind(IView view)
        {
            IsBound = true;

            // The last answer is cleared each time the panel opens.
            view.OnShow
                .ObserveOnDispatcher()
                .Subscribe(_ => CheckResult = null);
        }

        public void ApplyActivationParameter(object parameter) { }

        /// <summary>
        /// The answer is shown by its ToString text and stays until another check or the next
        /// showing.
        /// </summary>
        private void ExecuteCheckLicenseKey(string licenseKey)
        {
            // An accepted key makes the module publish the new licence, which updates the panel.
            CheckResult = _authService.CheckLicenseKey(licenseKey).ToString();
        }

        /// <summary>
        /// Each published licence replaces all four values, so a field of the old licence is not
        /// kept.
        /// </summary>
        private void UpdateLicense(ILicenseInfo license)
        {
            PlanName = license.PlanName;
            LicenseKey = license.LicenseKey;
            CreatedDate = license.CreatedDate;
            NextPayment = license.NextPayment;
        }

        /// <summary>
        /// Features come on their own stream, so IsDemoMode can change without any change to the
        /// licence values.
        /// </summary>
        private void UpdatePlanFeatures(IPlanFeatures features)
        {
            IsDemoMode = features.IsDemoMode;
        }

        private readonly IAppAuthService _authService;
    }
}
