/*
 * Backs the wizard page that runs the SQL Server install. On its first view load it creates a
 * SqlInstaller from the bundle, the main window handle and the shared model's SQL server,
 * subscribes to its cache, install and completion events, and starts the install. A one-second
 * timer then updates the elapsed-minutes text. Cache and install events update the header and the
 * progress bar. Completion stops the timer, records whether a restart is required, and sends the
 * parent wizard to the finished page or to the error page. Quitting asks the user for confirmation
 * and then asks the installer to cancel.
 */
using System;
using System.Linq;
using System.Security.Principal;
using System.Timers;
using System.Windows;
using System.Windows.Interop;
using VELVAVIK.Framework.MVVM;
using VELVAVIK.Setup.Bootstrapper.Burn;
using VELVAVIK.Setup.Bootstrapper.Core;
using VELVAVIK.Setup.Bootstrapper.Core.UI;
using VELVAVIK.Setup.Sql.WPF.Helper;
using VELVAVIK.Setup.Sql.WPF.Installer;

namespace VELVAVIK.Setup.Sql.WPF.ViewModel
{
    public class ProgressPageViewModel : WizardPageViewModelBase
    {
        /// <summary>
        /// The {0} placeholder receives the elapsed minutes with their unit, such as "3 Minuten".
        /// </summary>
        private const string INSTALL_INFO = "Ungefähre Installationsdauer: 10-20 Minuten\nVerstrichene Zeit: {0}";

        private readonly BurnContext _context;
        private readonly Bundle _bundle;
        private readonly SqlServerModel _model;
        private readonly ILogger _logger;
        /// <summary>
        /// Stays zero until SetMainWindowHandle runs; the installer gets whatever value is held at
        /// the first view load.
        /// </summary>
        private IntPtr _windowHandle = IntPtr.Zero;
        /// <summary>
        /// Null until the first view load creates it.
        /// </summary>
        private SqlInstaller _installer;
        private DateTime _installStart;
        private System.Timers.Timer _progressTimer;

        private string _progressInfo;
        private long _progress;
        private bool _isProgressBarIndeterminate;

        public ProgressPageViewModel(BurnContext context, Bundle bundle, SqlServerModel model, ILogger logger)
        {
            _context = context ?? throw new ArgumentNullException(nameof(context));
            _bundle = bundle ?? throw new ArgumentNullException(nameof(bundle));
            // model is not null-checked, but OnViewLoaded and InstallCompleted read its SqlServer,
            // so a non-null model is required.
            _model = model;
            _logger = logger;
            CanCancel = true;
            ShowCancel = true;
        }

        public void SetMainWindowHandle(Window window)
        {
            // The handle is IntPtr.Zero if the window's native handle has not been created yet.
            _windowHandle = new WindowInteropHelper(window).Handle;
        }

        public override bool Quit()
        {
            // Returning false cancels the window's Closing event, so declining the confirmation
            // keeps setup running.
            if (!UserConfirmedQuit())
            {
                return false;
            }

            try
            {
                // If Cancel returns false, the window stays open. If Cancel throws, the exception
                // is only logged, and the page still quits with the user-exit code.
                if (!_installer.Cancel())
                    return false;
            }
            catch (Exception ex)
            {
                _logger?.WriteEntry(LogEntryType.Error, ex.ToString());
            }

            _context.ExitCode = BurnExitCode.UserExit;
            return true;
        }

        protected override void OnViewLoaded(bool isFirstViewLoaded)
        {
            base.OnViewLoaded(isFirstViewLoaded);
            // The installer is created and started only on the first view load.
            if (!isFirstViewLoaded)
                return;
            // The event handlers are attached before SetRequestedStates and Install run, so events
            // raised during those calls reach this page.
            _installer = new SqlInstaller(_context, _bundle, _logger, _windowHandle, _model.SqlServer);
            _installer.CacheProgressChanged += CacheProgressChanged;
            _installer.InstallProgressChanged += InstallProgressChanged;
            _installer.InstallCompleted += InstallCompleted;
            _installer.SetRequestedStates();
            _installer.Install();
            
            // The info text starts at 0 minutes, and the bar runs indeterminate until the first
            // install progress event arrives.
            SetProgressInfoElapsedMinutes(0);
            IsProgressBarIndeterminate = true;

            // The start time is taken after Install returns; the timer raises Elapsed on a
            // thread-pool thread.
            _installStart = DateTime.Now;
            _progressTimer = new System.Timers.Timer(1000) { AutoReset = true };
            _progressTimer.Elapsed += ProgressTimer_Elapsed;
            _progressTimer.Start();
        }

        /// <summary>
        /// While caching, the header shows megabytes and the bar is reset to 0. The bytes are
        /// divided as doubles, so 5,767,168 bytes shows as 5.50 MB.
        /// </summary>
        private void CacheProgressChanged(object sender, CacheProgressChangedEventArgs e)
        {
            var packageName = GetPackageOrBundleName(e.PackageId);

            if (e.IsDownloading)
            {
                Header = $"'{packageName}' wird heruntergeladen ({e.CachedBytes / 1024d / 1024:n2} MB / {e.TotalBytesToCache / 1024d / 1024:n2} MB)";
            }
            else
            {
                Header = $"'{packageName}' wird vorbereitet";
            }
            Progress = 0;
        }

        private void InstallProgressChanged(object sender, InstallProgressChangedEventArgs e)
        {
            var packageName = GetPackageOrBundleName(e.PackageId);
            var packageActionName = GetPackageOrBundleAction(e.PackageId);

            if (e.IsRollback)
            {
                Header = $"Änderungen an '{packageName}' werden rückgängig gemacht.";
            }
            else
            {
                Header = $"'{packageName}' {packageActionName}";
            }
            // Install progress reports the overall value, not the value for one package. From here
            // on the bar shows that value instead of running indeterminately.
            IsProgressBarIndeterminate = false;
            Progress = e.OverallProgress;
        }

        private void InstallCompleted(object sender, Bootstrapper.Core.InstallCompletedEventArgs e)
        {
            // The timer is still null if completion arrives before OnViewLoaded has created it.
            if (_progressTimer != null)
            {
                _progressTimer.Elapsed -= ProgressTimer_Elapsed;
                _progressTimer.Dispose();
            }

            // Taken from the completion event first; a 3010 code in the summary log can still set
            // it to true further down.
            _model.IsRestartRequired = e.RestartRequired;

            WizardViewModel vm = (WizardViewModel)VisibleParentViewModel;
            // Outcomes are checked in this order: success; cancellation, whether by result, by a
            // UserCanceledException, or by one inside an AggregateException; the summary log's
            // exit message; the event's exception; and finally a generic text.
            if (e.Result == Bootstrapper.Core.InstallResult.Succeeded)
            {
                vm.ShowFinishedPage("Microsoft SQL Server wurde erfolgreich installiert.", true);
                return;
            }

            if (e.Result == Bootstrapper.Core.InstallResult.Cancelled || (e.Exception is UserCanceledException) || (e.Exception is AggregateException && (e.Exception as AggregateException).InnerExceptions.Any(ie => (ie is UserCanceledException))))
            {
                vm.ShowFinishedPage("Das Setup wurde vom Benutzer abgebrochen.", false);
                return;
            }

            // A non-blank exit message from the SQL summary log takes priority over the event's
            // own exception.
            string summaryLogExitMessage = _model.SqlServer.GetSummaryLogExitMessage();
            if (!String.IsNullOrWhiteSpace(summaryLogExitMessage))
            {
                int? errorCode = _model.SqlServer.GetSummaryLogExitErrorCode();
                // Even with code 3010 the error page is shown, but its Quit will now offer a
                // restart.
                if(errorCode == 3010 /* - Erfolgreich, Neustart muss eventuell ausgeführt werden.*/)
                {
                    _model.IsRestartRequired = true;
                }

                vm.ShowErrorPage(summaryLogExitMessage, true, false);
                return;
            }

            if (e.Exception != null)
            {
                vm.ShowErrorPage(e.Exception);
            }
            else
            {
                vm.ShowErrorPage("Unbekannter Fehler");
            }
        }

        private void SetProgressInfoElapsedMinutes(int minutes)
        {
            // Only exactly 1 uses the singular: 1 gives "1 Minute", while 0 and 2 give "0 Minuten"
            // and "2 Minuten".
            ProgressInfo = string.Format(INSTALL_INFO, minutes.ToString() + " " + (minutes == 1 ? "Minute" : "Minuten"));
        }

        private void ProgressTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Elapsed time is floored, so 119 seconds are 1.98 minutes and are shown as 1.
            int elapsedMinutes = Convert.ToInt32(Math.Floor(DateTime.Now.Subtract(_installStart).TotalMinutes));
            SetProgressInfoElapsedMinutes(elapsedMinutes);
        }

        private string GetPackageOrBundleName(string id)
        {
            // The first package with a matching id wins; an unknown id yields placeholder text
            // instead of throwing.
            var package = _bundle.Packages.FirstOrDefault(p => p.Id == id);

            if (package != null)
            {
                return package.DisplayName;
            }
            return "PACKAGE NOT FOUND";
        }

        private string GetPackageOrBundleAction(string id)
        {
            var package = _bundle.Packages.FirstOrDefault(p => p.Id == id);

            if (package != null)
            {
                return package.ExecutionAction.GetDisplayAttributeName();
            }

            return "ACTION NOT FOUND";
        }

        public override string Header
        {
            get
            {
                return base.Header;
            }
            set
            {
                if (base.Header != value)
                {
                    base.Header = value;
                    RaisePropertyChanged(nameof(Header));
                }
            }
        }

        public string ProgressInfo
        {
            get
            {
                return _progressInfo;
            }
            set
            {
                if (_progressInfo != value)
                {
                    _progressInfo = value;
                    RaisePropertyChanged(nameof(ProgressInfo));
                }
            }
        }

        public long Progress
        {
            get
            {
                return _progress;
            }
            set
            {
                if (_progress != value)
                {
                    _progress = value;
                    RaisePropertyChanged(nameof(Progress));
                }
            }
        }

        public bool IsProgressBarIndeterminate
        {
            get
            {
                return _isProgressBarIndeterminate;
            }
            set
            {
                if (_isProgressBarIndeterminate != value)
                {
                    _isProgressBarIndeterminate = value;
                    RaisePropertyChanged(nameof(IsProgressBarIndeterminate));
                }
            }
        }

    }
}
