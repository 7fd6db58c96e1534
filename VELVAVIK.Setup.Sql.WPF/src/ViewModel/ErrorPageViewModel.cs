/*
 * Backs the wizard's error page. It shows a header and an error text, lists Burn's log files plus
 * the SQL summary log for the logs view, and ends the setup with the failure exit code, offering a
 * restart when the shared model asks for one. Setting ErrorText also replaces ResultMessages with
 * a single error entry. While the region settings link is shown, the logs are hidden and a timer
 * polls the system locale; once it reads as de-DE, the polling stops and the parent wizard goes
 * back to the welcome page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Timers;
using System.Windows.Input;
using Microsoft.Win32;
using VELVAVIK.Framework.MVVM;
using VELVAVIK.Framework.Result;
using VELVAVIK.Framework.WPF;
using VELVAVIK.Setup.Bootstrapper.Burn;
using VELVAVIK.Setup.Bootstrapper.Core;
using VELVAVIK.Setup.Bootstrapper.Core.UI;
using VELVAVIK.Setup.Sql.WPF.Helper;

namespace VELVAVIK.Setup.Sql.WPF.ViewModel
{
    public class ErrorPageViewModel : LogsWizardPageViewModelBase
    {
        private readonly BurnContext _context;
        private readonly BurnInfoService _infoService;
        private readonly SqlServerModel _model;

        private ObservableCollection<SetupResultMessage> _resultMessages;
        public override ObservableCollection<SetupResultMessage> ResultMessages
        {
            get
            {
                return _resultMessages;
            }
            protected set
            {
                if (_resultMessages != value)
                {
                    _resultMessages = value;
                    RaisePropertyChanged(nameof(ResultMessages));
                }
            }
        }

        /// <summary>
        /// Created on a view load while the region link is shown, and disposed by its own Elapsed
        /// handler once the locale matches.
        /// </summary>
        private System.Timers.Timer _regionFormatChangedListener;
        private string _errorText;
        private bool _isRegionSettingsHyperlinkVisible;
        private bool _logsVisible;
        private string _finishButtonText;

        public ErrorPageViewModel(BurnContext context, BurnInfoService infoService, SqlServerModel model, ILogger logger) : base(logger)
        {
            _context = context ?? throw new ArgumentNullException(nameof(context));
            _infoService = infoService ?? throw new ArgumentNullException(nameof(infoService));
            // model is not null-checked, but Quit and GetLogs dereference it, so a non-null model
            // is required.
            _model = model;

            Header = "Die Installation kann aus folgendem Grund nicht fortgeführt werden:";
            FinishButtonText = "Beenden";

            ShowFinish = true;
            CanFinish = true;
            // Logs start visible; showing the region settings link later turns them off through
            // that property's setter.
            LogsVisible = true;

            ShowRegionFormatSettingsCommand = new DelegateCommand(ShowRegionFormatSettingsCommandHandler);
        }

        private void ShowRegionFormatSettingsCommandHandler()
        {
            WindowsHelper.ShowRegionSettingsDialog();
        }


        public override bool Quit()
        {
            // The restart question appears only when the progress page recorded a restart as
            // required; Quit returns true either way, so the window closes.
            if (_model.IsRestartRequired)
            {
                if (ShowYesNoMessageBox("Möchten Sie jetzt einen Neustart durchführen?", Program.AppName, VELVAVIKSystemIcon.Question) == ButtonIdentifier.Yes)
                {
                    _context.Restart = true;
                }
            }
            // Failure is set whatever the answer to the restart question.
            _context.ExitCode = BurnExitCode.Failure;

            return true;
        }

        protected override IEnumerable<string> GetLogs()
        {
            // A new list is built so the summary log can be appended without changing the
            // collection returned by the info service.
            var logFiles = new List<string>(_infoService.GetLogFiles());

            string summaryLogFilePath = _model.SqlServer.GetSummaryLogFilePath();
            // The summary log path is added only when the file exists on disk.
            if (File.Exists(summaryLogFilePath))
                logFiles.Add(summaryLogFilePath);

            return logFiles;
        }

        protected override void OnViewLoaded(bool isFirstViewLoaded)
        {
            base.OnViewLoaded(isFirstViewLoaded);
            // Every load writes the current ErrorText as an error entry, so a page that is loaded
            // twice logs the error twice.
            _logger?.WriteEntry(LogEntryType.Error, this.ErrorText);

            // The locale polling runs only while the region link is visible; a page that shows
            // only an error text starts no timer.
            if (IsRegionSettingsHyperlinkVisible == true)
            {
                // Polls every 250 ms. System.Timers.Timer raises Elapsed on a thread-pool thread,
                // not on the UI thread. A timer from an earlier load is disposed first.
                _regionFormatChangedListener?.Dispose();
                _regionFormatChangedListener = new System.Timers.Timer(250);
                _regionFormatChangedListener.Elapsed += RegionFormatChangedListener_Elapsed;
                _regionFormatChangedListener.Start();
            }
        }

        private void RegionFormatChangedListener_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Runs on a thread-pool thread. Once the locale reads as de-DE, the timer unhooks,
            // stops and disposes itself before the page changes.
            if (RegistryHelper.IsSystemLocale_deDE() == true)
            {
                System.Timers.Timer sendingTimer = (System.Timers.Timer)sender;
                sendingTimer.Elapsed -= RegionFormatChangedListener_Elapsed;
                sendingTimer.Stop();
                sendingTimer.Dispose();

                // Hiding the link makes the logs visible again through the setter.
                IsRegionSettingsHyperlinkVisible = false;
                // VisibleParentViewModel must be a WizardViewModel here, otherwise the cast
                // throws.
                WizardViewModel parentVM = (WizardViewModel)VisibleParentViewModel;
                parentVM.SelectedPage = parentVM.WelcomePageViewModel;
            }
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

        public string ErrorText
        {
            get
            {
                return _errorText;
            }
            set
            {
                if (_errorText != value)
                {
                    _errorText = value;
                    // The shown error is also the error message of the logs e-mail.
                    ResultMessages = new ObservableCollection<SetupResultMessage> { new SetupResultMessage(ResultType.Error, value) };
                    RaisePropertyChanged(nameof(ErrorText));
                }
            }
        }

        public bool IsRegionSettingsHyperlinkVisible
        {
            get
            {
                return _isRegionSettingsHyperlinkVisible;
            }
            set
            {
                if (_isRegionSettingsHyperlinkVisible != value)
                {
                    _isRegionSettingsHyperlinkVisible = value;
                    // Each change of this flag sets LogsVisible to the opposite value, so the link
                    // takes the place of the logs.
                    LogsVisible = !value;
                    RaisePropertyChanged(nameof(IsRegionSettingsHyperlinkVisible));
                }
            }
        }

        public bool LogsVisible
        {
            get
            {
                return _logsVisible;
            }
            set
            {
                if (_logsVisible != value)
                {
                    _logsVisible = value;
                    RaisePropertyChanged(nameof(LogsVisible));
                }
            }
        }

        public string FinishButtonText
        {
            get
            {
                return _finishButtonText;
            }
            set
            {
                if (_finishButtonText != value)
                {
                    _finishButtonText = value;
                    RaisePropertyChanged(nameof(FinishButtonText));
                }
            }
        }

        /// <summary>
        /// Opens the Windows region settings dialog; the polling timer started in OnViewLoaded
        /// detects the resulting locale change.
        /// </summary>
        public ICommand ShowRegionFormatSettingsCommand { get; private set; }
    }
}
