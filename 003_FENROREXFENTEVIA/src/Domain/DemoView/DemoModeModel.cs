/*
 * Shows a repeating modal license notification and exposes demo-mode state for binding. Each
 * emission of the line data provider's customer stream cancels the running notification loop,
 * replaces the shared cancellation source and starts a new loop from the license service's current
 * notification settings. The loop runs on the thread pool and waits until the application is
 * ready. It then counts down the repeat period, shows a modal window on the UI dispatcher and
 * repeats once that window closes.
 */
using FENROREX.AppAuthModule;
using FENROREX.AppAuthModule.Information;
using FENROREX.FENTEVIA.Model.Domain.AppDomain;
using FENROREX.FENTEVIA.Model.TopMenuInterfaces;
using MoreLinq;
using NLog;
using Reactive.Bindings;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace FENROREX.FENTEVIA.Domain.DemoView
{
    public sealed class DemoModeModel : INotifyPropertyChanged, IDisposable
    {
        #region Fields

        private readonly IAppStateProvider _appStateProvider;
        private readonly IAppAuthService _licenseService;

        /// <summary>
        /// Stays null until the first customer emission; each loop keeps the token of the source
        /// that was current when it started.
        /// </summary>
        private CancellationTokenSource _tokenSource;

        private bool _isDemoMode;

        private bool _isNotificationMessageShown;

        private static readonly Logger Logger = LogManager.GetLogger(nameof(DemoModeModel));

        #endregion

        #region Properties

        public bool IsDemoMode
        {
            get
            {
                return _isDemoMode;
            }

            set
            {
                if (value == _isDemoMode)
                {
                    return;
                }

                _isDemoMode = value;
                OnPropertyChanged();
            }
        }

        public bool IsNotificationMessageShown
        {
            get
            {
                return _isNotificationMessageShown;
            }

            set
            {
                if (value == _isNotificationMessageShown)
                {
                    return;
                }

                _isNotificationMessageShown = value;
                OnPropertyChanged();
            }
        }

        public ITopMenuElement LicenseInfoView
        {
            get; set;
        }

        public ICommand ShowLicensePanel
        {
            get;
        }

        #endregion

        #region Constructors

        public DemoModeModel(IAppAuthService lsp, ILineDataProvider lineDataProvider, IAppStateProvider appStateProvider)
        {
            _licenseService = lsp;
            _appStateProvider = appStateProvider;
            
            // Each customer emission restarts the notification loop and refreshes IsDemoMode; no
            // loop runs before the first emission.
            lineDataProvider.Customer.Subscribe(_ => UpdateNotificationBehavior());

            var showPanelCommand = new ReactiveCommand();
            showPanelCommand.Subscribe(ExecuteShowModalPanelCommand);
            ShowLicensePanel = showPanelCommand;
        }

        #endregion

        #region Event Methods

        [field: NonSerialized()]
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
        #region Methods

        /// <summary>
        /// Task.Delay signals cancellation with a TaskCanceledException, which is an
        /// OperationCanceledException, so a normal stop is logged as info.
        /// </summary>
        private static void LogMessage(Exception e)
        {
            switch (e)
            {
                case OperationCanceledException _:
                    Logger.Info("Notification task stopped.");
                    break;
                case ObjectDisposedException o:
                    Logger.Warn($"Notification task stoped due error: {o}");
                    break;
                default:
                    Logger.Error($"Notification task caused unexpected exception: {e}");
                    break;
            }
        }

        /// <summary>
        /// Waits in one-second steps so cancellation is checked before each step; a period of 300
        /// takes 300 delays, and a period of zero or less returns at once.
        /// </summary>
        private static async Task WaitPeriod(int periodInSeconds, CancellationToken token)
        {
            int secondsCount = 0;

            while (secondsCount < periodInSeconds)
            {
                token.ThrowIfCancellationRequested();

                await Task.Delay(1000, token);

                secondsCount++;
            }
        }

        private void CancelPreviousTask()
        {
            try
            {
                Logger.Info("Trying to cancel notification task.");
                
                // Cancel comes before Dispose so the loop holding the old token sees the request;
                // Cancel throws ObjectDisposedException if Dispose already released this source.
                _tokenSource?.Cancel();
                _tokenSource?.Dispose();
                
                Logger.Info("Notification task cancelled.");
            }
            catch (ObjectDisposedException)
            {
                Logger.Info("Notification task not running.");
            }

            // Created before StartNewNotificationTask reads the token, so the new loop never
            // shares a token with the cancelled one.
            _tokenSource = new CancellationTokenSource();
        }

        private void ExecuteShowModalPanelCommand()
        {
            LicenseInfoView?.Activate();
        }

        private async Task NotificationTask(string message, int periodInSeconds, CancellationToken token)
        {
            try
            {
                Logger.Info("Notification task started.");

                // Runs until cancelled or until a call throws; either way the exception ends the
                // loop and is only logged.
                while (true)
                {
                    if (!_appStateProvider.IsInReadyState.Value)
                    {
                        Logger.Info("Await for app ready.");
                        await WaitForAppReady(token);
                        Logger.Info("Application ready.");
                    }
                    
                    await WaitPeriod(periodInSeconds, token);
                
                    // The awaited dispatcher operation lasts until the modal dialog closes, so the
                    // next period starts counting only after the message is dismissed.
                    await ShowMessage(message);
                }
            }
            catch (Exception e)
            {
                LogMessage(e);
            }
        }

        private async Task ShowMessage(string message)
        {
            await Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                ShowWindow(message);
            }));
        }

        private void ShowWindow(string message)
        {
            NotificationWindow window = new NotificationWindow
            {
                DataContext = message,
                Owner = Application.Current.MainWindow
            };

            // True only while the dialog is open, because ShowDialog blocks until it closes.
            IsNotificationMessageShown = true;
            window.ShowDialog();
            IsNotificationMessageShown = false;
        }

        private void StartNewNotificationTask()
        {
            // Read once per restart, so a changed notification setting applies only at the next
            // customer emission.
            INotification notification = _licenseService.Current.Value.Notification;

            if (notification.IsNeedShow)
            {
                // The cast drops fractional seconds, so a repeat period of 90.7 seconds waits 90;
                // the task is not awaited and only the token stops it.
                Task.Run(() => NotificationTask(notification.Message, (int)notification.RepeatPeriod.TotalSeconds, _tokenSource.Token));
            }

            IsDemoMode = _licenseService.PlanFeatures.Value.IsDemoMode;
        }

        private void UpdateNotificationBehavior()
        {
            CancelPreviousTask();
            StartNewNotificationTask();
        }

        private async Task WaitForAppReady(CancellationToken token)
        {
            // Polls every 50 ms; on cancellation either the check ends the loop or Task.Delay
            // throws, and in both cases the following WaitPeriod stops the loop.
            while (!_appStateProvider.IsInReadyState.Value && !token.IsCancellationRequested)
            {
                await Task.Delay(50, token);
            }
        }

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void Dispose()
        {
            // A later customer emission still reaches CancelPreviousTask, which logs the resulting
            // ObjectDisposedException and creates a fresh source.
            _tokenSource?.Dispose();
        }

        #endregion
    }
}
