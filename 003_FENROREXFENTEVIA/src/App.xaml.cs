/*
 * Starts the WPF application. The static constructor hooks assembly resolution, shifts old report
 * files and sets up NLog. The instance constructor starts an uptime stopwatch and hooks dispatcher
 * exceptions. OnStartup builds a Grace container holding one shared AppState, gets the main window
 * from AppConfiguration, shows it and starts an asynchronous loader that switches the state and
 * later refreshes the cache; if no window can be made, it shows the error and exits with code 1.
 * Closing the main window shuts the application down, and OnExit logs uptime plus the web traffic
 * statistics taken at startup, when they exist.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Threading;
using Grace.DependencyInjection;
using FENROREX.FENTEVIA.Model;
using FENROREX.FENTEVIA.Model.Domain.AppDomain;
using FENROREX.FENTEVIA.Model.Loaders;
using FENROREX.FENTEVIA.Domain;
using FENROREX.Toolkit.Wpf.Toolkit;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Reflection;
using System.Text;
using FENROREX.FENTEVIA.Model.Io.WebRequests;
using MoreLinq;
using NLog;
using NLog.Config;
using NLog.Targets;
using NLog.Targets.Wrappers;

namespace FENROREX.FENTEVIA
{
    /// <summary>
    /// Logic of creating logger and initiation point of the application.
    /// In this class creates actions like funding dependencies, starting preloader,
    /// creating and activating main window.
    /// </summary>
    public partial class App
    {
        /// <summary>
        /// Number of numbered report files RotateLogFile works with; it is compared with the file
        /// count taken before renaming, see the trace there.
        /// </summary>
        private const int MaxLogFiles = 3;
        /// <summary>
        /// The single "*" marks the place of the one-character index that RotateLogFile reads and
        /// replaces.
        /// </summary>
        private const string LogFilePattern = "report_*.log";
        private const string LogFileDir = "Reports";
        private const string LogPath = LogFileDir + "/report.log";
        private const string LibPath = "";
        /// <summary>
        /// Static because the static constructor and ResolveAssembly use it; it stays null until
        /// ConfigureLogs assigns it.
        /// </summary>
        private static Logger _logger;
        /// <summary>
        /// Set only when the main window was created; it stays null on the error path, and OnExit
        /// checks for that.
        /// </summary>
        private RequestStatistics _stats;
        private readonly Stopwatch _stopWatch;

        /// <summary>
        /// Create logger and puts additional assembly resolve method.
        /// </summary>
        static App()
        {
            // Hooked before ConfigureLogs, so assemblies needed while logs are configured can
            // already be found through the handler; _logger is still null at that point, hence the
            // null check in ResolveAssembly.
            AttachAssemblyResolveHandler();
            ConfigureLogs();
        }

        /// <summary>
        /// Init starting of the stopwatch to calculate
        /// uptime of application.
        /// </summary>
        public App()
        {
            // Started when the instance is built, so the uptime logged in OnExit covers the whole
            // life of the application object.
            _stopWatch = Stopwatch.StartNew();

            Current
                .DispatcherUnhandledException +=
                    OnUnhandledException;
        }

        /// <summary>
        /// Attach callback to resolving dependencies event.
        /// </summary>
        private static void AttachAssemblyResolveHandler()
        {
            // The directory name can be null, and the fallback keeps Path.Combine from receiving
            // null.
            var folderPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // ReSharper disable once AssignNullToNotNullAttribute
            folderPath = Path.Combine(folderPath ?? string.Empty, LibPath);

            AppDomain.CurrentDomain.AssemblyResolve += (s, e) => ResolveAssembly(e, folderPath);
        }

        /// <summary>
        /// Resolve assembly from lib folder.
        /// </summary>
        /// <param name="args">Resolve arguments of event</param>
        /// <param name="path">Path to libs folder</param>
        private static Assembly ResolveAssembly(ResolveEventArgs args, string path)
        {
            // Only the simple name is kept, so the version, culture and key in the requested name
            // play no part in choosing the file.
            var assemblyPath = Path.Combine(path, new AssemblyName(args.Name).Name + ".dll");

            // Returning null lets the runtime treat the assembly as not found and report its usual
            // load failure.
            if (!File.Exists(assemblyPath))
                return null;

            var assembly = Assembly.LoadFrom(assemblyPath);

            _logger?.Trace($"Loaded assembly from '{assemblyPath}'");

            return assembly;
        }

        /// <summary>
        /// Konfigurowanie loggera.
        /// </summary>
        private static void ConfigureLogs()
        {
            // Runs before the file target exists, so the previous report.log has been moved aside
            // before NLog writes a new one.
            RotateLogFile();

            var config = new LoggingConfiguration();

            var consoleTarget = new ColoredConsoleTarget();
            config.AddTarget("console", consoleTarget);

            var fileTarget = new FileTarget();
            var asyncFileTarget = new AsyncTargetWrapper(fileTarget);
            config.AddTarget("file", asyncFileTarget);

            consoleTarget.Layout =
                @"${date:format=HH\:mm\:ss} [${logger}:${level}] (Thread ${threadname} ${threadid})  ${message}";

            // NLog resolves ${basedir} to the application base directory when it writes.
            fileTarget.FileName = "${basedir}/" + LogPath;

            fileTarget.Layout =
                @"${date:format=yy/MM/dd HH\:mm\:ss} [${logger}:${level}] ${message} " +
                @"(Thread ${threadname} ${threadid})";

            // Lets NLog delete old archives, keeping at most 10 of them.
            fileTarget.EnableFileDelete = true;
            fileTarget.MaxArchiveFiles = 10;
            // The processor count and bitness are joined into the string once, here; only the date
            // token is rendered when the header is written at the start of a file.
            fileTarget.Header =
                @"${date:format=yy/MM/dd HH\:mm\:ss} SOF - "+
                Environment.ProcessorCount + 
                " processors and x" + 
                (Environment.Is64BitProcess ? "64" : "32") + 
                " bit mode";
            fileTarget.Footer = @"${date:format=yy/MM/dd HH\:mm\:ss} EOF";

            fileTarget.Encoding = Encoding.UTF8;

            // The console gets everything from Trace up and the file only from Debug up, so trace
            // messages such as assembly loads appear only on the console.
            var traceRule = new LoggingRule("*", LogLevel.Trace, consoleTarget);
            config.LoggingRules.Add(traceRule);

            var fileRule = new LoggingRule("*", LogLevel.Debug, fileTarget);
            config.LoggingRules.Add(fileRule);

            LogManager.Configuration = config;

            // Fetched after the configuration is assigned, so this logger follows the rules above.
            _logger = LogManager.GetLogger("Application");
            _logger.Info("Application start...");
        }

        /// <summary>
        /// Swap log files.
        /// If total amount is more than <see cref="MaxLogFiles"/>
        /// delete last file.
        /// </summary>
        private static void RotateLogFile()
        {
            var path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? "";
            var dirPath = Path.Combine(path, LogFileDir);

            if (!Directory.Exists(dirPath))
                return;

            var files = Directory
                .GetFiles(dirPath, LogFilePattern)
                .OrderByDescending(n => n)
                .ToList();

            var removeAmount = files.Count > MaxLogFiles
                ? files.Count - MaxLogFiles
                : 0;

            // Distance from the end of a name to the index character: the pattern's 12 characters
            // minus the 7 before "*" gives 5, so in "report_2.log" the fifth character from the
            // end is "2".
            var offsetFromEnd = LogFilePattern.Length - LogFilePattern.IndexOf("*", StringComparison.InvariantCulture);

            // Descending order renames higher numbers first, so report_3 becomes report_4 before
            // report_2 becomes report_3 and no target name is still in use.
            foreach (var n in files)
            {
                var charIndex = n.Length - offsetFromEnd;
                int val;
                // A digit becomes the next number; any other character at that place yields 0.
                var newIndex = int.TryParse(n.Substring(charIndex, 1), out val)
                    ? val + 1
                    : 0;

                var prefix = n.Substring(0, charIndex);
                var suffix = n.Substring(charIndex + 1, n.Length - charIndex - 1);

                var destFile = $"{prefix}{newIndex}{suffix}";

                File.Move(n, destFile);
            }

            // Example: with report_1 to report_4 present, removeAmount is 1; renaming gives
            // report_2 to report_5, this loop deletes report_5, and report.log then becomes
            // report_1, which leaves four numbered files.
            foreach (var n in Directory
                .GetFiles(dirPath, LogFilePattern)
                .OrderByDescending(n => n)
                .Take(removeAmount))
            {
                File.Delete(n);
            }

            // The active log from the previous run; moving it to report_1 puts it first in line
            // for the next rotation.
            var currentFileName = Path.Combine(path, LogPath);

            if (!File.Exists(currentFileName))
                return;

            var newFileName = LogFilePattern.Replace("*", "1");
            var newFilePath = Path.Combine(dirPath, newFileName);

            File.Move(currentFileName, newFilePath);
        }

        /// <inheritdoc />
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            var container = new DependencyInjectionContainer();

            // One AppState instance is exported as a singleton, so everything that resolves
            // IAppStateProvider shares the object that RunLoader later switches with
            // SetState(true).
            var appState = new AppState();

            container.Configure(rb =>
            {
                rb
                    .ExportInstance(appState)
                    .As<IAppStateProvider>()
                    .Lifestyle.Singleton();
            });

            // The first callback receives the created window and the second receives the error.
            AppConfiguration.GetMainWindow(container)
                .Match(window =>
                {
                    // ActivateMainWindow also subscribes OnClosedMainWindow, so closing this
                    // window ends the application.
                    ActivateMainWindow(window);
                    MainWindow = window;
                    MainWindow.Show();
                    MainWindow.Activate();

                    // Kept for OnExit, which logs the byte counters only when this is set.
                    _stats = container.Locate<IWebApiSystem>().Statistics;

                    // Not awaited: RunLoader is async void, so startup returns while loading goes
                    // on, and its exceptions surface on the dispatcher where OnUnhandledException
                    // sees them.
                    RunLoader(container.Locate<IInitialLoader>(), appState, container.Locate<Model.CacheModel.ICacheSystem>());

                    container.Locate<ContextResetView>();
                },
                    error =>
                    {
                        MessageBox.Show(error.Message, "Critical error!", MessageBoxButton.OK);
                        _logger.Fatal($"Critical error: {error.Message}\n{error.StackTrace}");

                        // Exit code 1 reaches OnExit as ApplicationExitCode; _stats is still null
                        // there, so the message without internet stats is logged.
                        Current.Shutdown(1);
                    });
        }

        /// <summary>
        /// Create task to make all initial actions for application.
        /// After task will be done all other state new will display.
        /// </summary>
        private async void RunLoader(
            IInitialLoader loader,
            AppState appState,
            Model.CacheModel.ICacheSystem cacheSystem)
        {
            await loader.Load();
            // The state switches only after Load completes; if Load throws, SetState is never
            // reached.
            appState.SetState(true);

            // The cache refresh starts 15 seconds after loading has finished, not alongside it.
            await Task.Delay(TimeSpan.FromSeconds(15));

            await cacheSystem
                .UpdateCache()
                .AsSingleUnitObservable();
        }

        /// <summary>
        /// This method is called when application wnat
        /// to warn user about error and close application.
        /// </summary>
        private void OnUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // The message and stack trace are written before the exception is rethrown below.
            _logger.Fatal($"Unhandled exeption! Exception: {e.Exception.Message}\n{e.Exception.StackTrace}");
            _logger.Info("Crash...");

            // Handled stays false and the exception is rethrown, so it is not swallowed here and
            // continues past this handler.
            throw e.Exception;
        }

        /// <summary>
        /// Set main window to application.
        /// </summary>
        private void ActivateMainWindow(Window value)
        {
            MainWindow = value;
            MainWindow.Show();
            MainWindow.Activate();
            MainWindow.Closed += OnClosedMainWindow;
        }

        /// <summary>
        /// Method catches closing the main window.
        /// It is using for clearing memory and completing application closing.
        /// </summary>
        private void OnClosedMainWindow(object sender, EventArgs e)
        {
            _logger.Info("Shutting down.");
            // Shutdown without an argument uses exit code 0, which OnExit then logs.
            Current.Shutdown();
        }

        /// <inheritdoc />
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);

            _logger.Info("Main window activated.");
        }

        /// <inheritdoc />
        protected override void OnDeactivated(EventArgs e)
        {
            base.OnDeactivated(e);

            _logger.Info("Main window deactivated");
        }

        /// <summary>
        /// Log state of application and summary upload/download size.
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);

            _stopWatch.Stop();
            // Example: 26 hours and 3 minutes of running is logged as 1 days, 2 hours, 3 minutes
            // and 0 seconds, since Hours is what remains after whole days.
            var uptime = _stopWatch.Elapsed;

            if (_stats == null)
            {
                _logger.Info($"Application closed. " +
                             $"Exit code: {e.ApplicationExitCode}; No internet stats. " +
                             $"Uptime: {uptime.Days} days, {uptime.Hours} hours, {uptime.Minutes} minutes and {uptime.Seconds} seconds.");
                return;
            }

            _logger.Info($"Application closed. " +
                         $"Exit code: {e.ApplicationExitCode}; " +
                         $"Uploaded: {_stats.OutBytes} bytes; Downloaded: {_stats.InBytes} bytes; " +
                         $"Uptime: {uptime.Days} days, {uptime.Hours} hours, {uptime.Minutes} minutes and {uptime.Seconds} seconds.");
        }

        /// <summary>
        /// Logs about page loaded.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoadCompleted(NavigationEventArgs e)
        {
            base.OnLoadCompleted(e);

            // A null Uri is logged as a closed page; a navigator that is not a Frame, or a Frame
            // with a null name, is shown as "unknown".
            _logger.Info(e.Uri != null 
                ? $"Navigated to {e.Uri} ({(e.Navigator as Frame)?.Name ?? "unknown"})" 
                : $"Closed page {(e.Navigator as Frame)?.Name ?? "unknown"}");

        }
    }
}
