/*
 * Loads the local SQL Server instances, together with the product services whose database settings
 * could not be read, into an observable list for the view, and keeps the selection across reloads
 * by instance name. Each command hands its work to the configurator. Instance jobs capture the
 * selected instance and run through a common wrapper. The wrapper feeds download and installation
 * progress into properties, shows failures and then reloads everything. IsBusy and IsLoading
 * together gate every command, and after a load the commands are told to check again whether they
 * can run.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DevExpress.Mvvm;
using VELVAVIK.Server.Configurator.Models;
using static VELVAVIK.Server.Configurator.Models.IniConfiguration;

namespace VELVAVIK.Server.Configurator.UI.ViewModels
{
    /// <summary>
    /// Lists the local SQL Server instances with their state and offers every job of the
    /// configurator as a command; jobs on an instance work on the selected one. While a job or a
    /// load runs no other command can start.
    /// </summary>
    public class DmsPlusViewModel : ContentViewModel
    {
        private readonly DmsPlusConfigurator _dmsPlusConfigurator;

        private SqlServerInstance _selectedSqlServerInstance;
        private bool _instanceLanguageEqualsRegionalFormat;
        private bool _isLatestOfficeIFilterInstalled;
        private bool _isLatestAdobeIFilterInstalled;
        private bool _isWebClientFeatureInstalled;
        private bool _isWebClientServiceInstalled;
        private bool _isLoading;
        private bool _isBusy;
        private bool _isInstalling;
        private int _downloadProgress;

        public DmsPlusViewModel(IMessageBoxService messageBoxService, DmsPlusConfigurator dmsPlusConfigurator)
            : base(messageBoxService)
        {
            // Every command and check goes through the configurator, so a null one is refused at
            // construction instead of on the first click.
            _dmsPlusConfigurator = dmsPlusConfigurator ?? throw new ArgumentNullException(nameof(dmsPlusConfigurator));

            // The same collection object lives as long as the view model; each load clears and
            // refills it, so the view's binding never has to be replaced.
            SqlServerInstances = new ObservableCollection<SqlServerInstance>();

            // Refresh uses only the busy and loading gate, so it stays available with no instance
            // selected, for example when none was found.
            RefreshCommand = new AsyncCommand(LoadDataAsync, CanRunJob);
            // The discards drop the progress reporters a job does not use; here neither is passed
            // on, so DownloadProgress and IsInstalling keep their reset values during this job.
            ActivateFilestreamCommand = new AsyncCommand(() => RunJobOnSelectedInstanceAsync(
                (instance, _, _) => _dmsPlusConfigurator.ActivateFilestreamAsync(instance)), CanRunJobOnSelectedInstance);
            InstallFullTextSearchCommand = new AsyncCommand(() => RunJobOnSelectedInstanceAsync(
                (instance, downloadProgress, installationProgress) => _dmsPlusConfigurator.InstallFullTextSearchAsync(instance, downloadProgress, installationProgress)), CanRunJobOnSelectedInstance);
            ActivateLoadOSResourcesCommand = new AsyncCommand(() => RunJobOnSelectedInstanceAsync(
                (instance, _, installationProgress) => _dmsPlusConfigurator.ActivateLoadOSResourcesAsync(instance, installationProgress)), CanRunJobOnSelectedInstance);
            UpdateDatabaseCommand = new AsyncCommand(() => RunJobOnSelectedInstanceAsync(
                (instance, _, _) => _dmsPlusConfigurator.UpdateDatabaseAsync(instance)), CanRunJobOnSelectedInstance);
            InstallOfficeIFilterCommand = new AsyncCommand(() => RunJobOnSelectedInstanceAsync(
                (instance, downloadProgress, installationProgress) => _dmsPlusConfigurator.InstallOfficeIFilterAsync(instance, downloadProgress, installationProgress)), CanRunJobOnSelectedInstance);
            InstallAdobeIFilterCommand = new AsyncCommand(() => RunJobOnSelectedInstanceAsync(
                (instance, downloadProgress, installationProgress) => _dmsPlusConfigurator.InstallAdobeIFilterAsync(instance, downloadProgress, installationProgress)), CanRunJobOnSelectedInstance);
            RestartSqlServerInstanceCommand = new AsyncCommand(() => RunJobOnSelectedInstanceAsync(
                (instance, _, _) => _dmsPlusConfigurator.RestartSQLServerInstanceAsync(instance)), CanRunJobOnSelectedInstance);
            // This feature is not tied to an instance, so it goes through RunJobAsync directly and
            // is enabled even when the instance list is empty.
            InstallWebClientFeatureCommand = new AsyncCommand(() => RunJobAsync(
                (_, installationProgress) => _dmsPlusConfigurator.InstallWebClientFeature(installationProgress)), CanRunJob);
            // Runs synchronously outside RunJobAsync, so it neither sets IsBusy nor reloads
            // afterwards.
            RestartOperatingSystemCommand = new DelegateCommand(RestartOperatingSystem, CanRunJob);
            // Run shows any exception from the dialog call as an error instead of letting it
            // escape the command.
            ShowRegionSettingsDialogCommand = new DelegateCommand(() => Run(_dmsPlusConfigurator.ShowRegionSettingsDialog), CanRunJob);
            OpenSetupManualCommand = new DelegateCommand(() => Run(OpenSetupManual), CanRunJob);
        }

        public ObservableCollection<SqlServerInstance> SqlServerInstances { get; }

        /// <summary>
        /// Selecting an instance also checks whether its language matches the current regional
        /// format.
        /// </summary>
        public SqlServerInstance SelectedSqlServerInstance
        {
            get { return _selectedSqlServerInstance; }
            set
            {
                // SetProperty returns true only when the value actually changed, so the language
                // check runs once per new selection, not on every assignment.
                if (SetProperty(ref _selectedSqlServerInstance, value, nameof(SelectedSqlServerInstance)))
                {
                    // A null selection, such as after loading an empty list, gives false without
                    // calling the configurator.
                    InstanceLanguageEqualsRegionalFormat = value != null && _dmsPlusConfigurator.InstanceLanguageEqualsRegionalFormat(value);
                }
            }
        }

        /// <summary>
        /// Recomputed only when the selection changes, so it does not follow a later change of the
        /// regional format until SelectedSqlServerInstance is assigned a different value.
        /// </summary>
        public bool InstanceLanguageEqualsRegionalFormat
        {
            get { return _instanceLanguageEqualsRegionalFormat; }
            private set { SetProperty(ref _instanceLanguageEqualsRegionalFormat, value, nameof(InstanceLanguageEqualsRegionalFormat)); }
        }

        public bool IsLatestOfficeIFilterInstalled
        {
            get { return _isLatestOfficeIFilterInstalled; }
            private set { SetProperty(ref _isLatestOfficeIFilterInstalled, value, nameof(IsLatestOfficeIFilterInstalled)); }
        }

        public bool IsLatestAdobeIFilterInstalled
        {
            get { return _isLatestAdobeIFilterInstalled; }
            private set { SetProperty(ref _isLatestAdobeIFilterInstalled, value, nameof(IsLatestAdobeIFilterInstalled)); }
        }

        public bool IsWebClientFeatureInstalled
        {
            get { return _isWebClientFeatureInstalled; }
            private set { SetProperty(ref _isWebClientFeatureInstalled, value, nameof(IsWebClientFeatureInstalled)); }
        }

        public bool IsWebClientServiceInstalled
        {
            get { return _isWebClientServiceInstalled; }
            private set { SetProperty(ref _isWebClientServiceInstalled, value, nameof(IsWebClientServiceInstalled)); }
        }

        /// <summary>
        /// Set and cleared by the load hooks below; while true, CanRunJob refuses every command.
        /// </summary>
        public bool IsLoading
        {
            get { return _isLoading; }
            private set { SetProperty(ref _isLoading, value, nameof(IsLoading)); }
        }

        /// <summary>
        /// True while a job runs, from its start until the reload after it.
        /// </summary>
        public bool IsBusy
        {
            get { return _isBusy; }
            private set { SetProperty(ref _isBusy, value, nameof(IsBusy)); }
        }

        /// <summary>
        /// Fed by the configurator's installation progress: true while a setup or a restart runs.
        /// </summary>
        public bool IsInstalling
        {
            get { return _isInstalling; }
            private set { SetProperty(ref _isInstalling, value, nameof(IsInstalling)); }
        }

        /// <summary>
        /// Fed by the configurator's download progress, in percent.
        /// </summary>
        public int DownloadProgress
        {
            get { return _downloadProgress; }
            private set { SetProperty(ref _downloadProgress, value, nameof(DownloadProgress)); }
        }

        public ICommand RefreshCommand { get; }

        public ICommand ActivateFilestreamCommand { get; }

        public ICommand InstallFullTextSearchCommand { get; }

        public ICommand ActivateLoadOSResourcesCommand { get; }

        public ICommand UpdateDatabaseCommand { get; }

        public ICommand InstallOfficeIFilterCommand { get; }

        public ICommand InstallAdobeIFilterCommand { get; }

        public ICommand RestartSqlServerInstanceCommand { get; }

        public ICommand InstallWebClientFeatureCommand { get; }

        public ICommand RestartOperatingSystemCommand { get; }

        public ICommand ShowRegionSettingsDialogCommand { get; }

        public ICommand OpenSetupManualCommand { get; }

        /// <summary>
        /// Reloads the instances and the machine-wide checks. The previously selected instance is
        /// selected again by name; services whose database configuration could not be read are
        /// reported one by one.
        /// </summary>
        protected override async Task OnLoadDataAsync()
        {
            // Read before the list is cleared, because the instances come back as a new list and
            // the old selection can only be found again by its name.
            string selectedInstanceName = SelectedSqlServerInstance?.InstanceName;

            (IEnumerable<SqlServerInstance> sqlServerInstances, IEnumerable<VELVAVIKServiceInstance> velvavikServices) =
                await _dmsPlusConfigurator.GetSqlServerInstancesAsync();

            SqlServerInstances.Clear();

            foreach (SqlServerInstance sqlServerInstance in sqlServerInstances)
            {
                SqlServerInstances.Add(sqlServerInstance);
            }

            // Example: with "SQLEXPRESS" selected before, the instance of that name is selected
            // again if it is still listed; otherwise the first instance is chosen; an empty list
            // gives null, which disables every instance command.
            SelectedSqlServerInstance = SqlServerInstances.FirstOrDefault(instance => instance.InstanceName == selectedInstanceName)
                ?? SqlServerInstances.FirstOrDefault();

            // These four checks concern the machine, not an instance, so they are read once per
            // load and stay the same whichever instance is selected.
            IsLatestOfficeIFilterInstalled = _dmsPlusConfigurator.IsLatestOfficeIFilterInstalled();
            IsLatestAdobeIFilterInstalled = _dmsPlusConfigurator.IsLatestAdobeIFilterInstalled();
            IsWebClientFeatureInstalled = _dmsPlusConfigurator.IsWebClientFeatureInstalled();
            IsWebClientServiceInstalled = _dmsPlusConfigurator.IsWebClientServiceInstalled();

            // One message per service, so three unreadable services show three messages in turn.
            foreach (VELVAVIKServiceInstance velvavikService in velvavikServices)
            {
                ShowInfo($"Dienst {velvavikService.ServiceName}",
                    "Die Datenbankeinstellungen des Dienstes konnten nicht gelesen werden." + Environment.NewLine
                    + GetMissingConfigurationText(velvavikService.DbIniConfiguration));
            }
        }

        protected override void OnDataLoading(EventArgs e)
        {
            // Set before the base hook runs, so CanRunJob already refuses while the load is under
            // way.
            IsLoading = true;
            base.OnDataLoading(e);
        }

        protected override void OnDataLoaded(EventArgs e)
        {
            IsLoading = false;
            // Asks WPF to evaluate CanExecute again at once; without it, buttons could stay
            // disabled after IsLoading turns false until the next input event.
            CommandManager.InvalidateRequerySuggested();
            base.OnDataLoaded(e);
        }

        /// <summary>
        /// Expects one of the three failure results: anything that is neither ConfigIniMissing nor
        /// DataDirNotConfigured is cast to DbIniMissing, so a DbIniConfiguration passed in would
        /// throw InvalidCastException.
        /// </summary>
        private static string GetMissingConfigurationText(IniConfiguration iniConfiguration)
        {
            if (iniConfiguration is ConfigIniMissing configIniMissing)
            {
                return $"Die Datei \"{configIniMissing.ConfigIniPath}\" wurde nicht gefunden.";
            }

            if (iniConfiguration is DataDirNotConfigured dataDirNotConfigured)
            {
                return $"In der Datei \"{dataDirNotConfigured.ConfigIniPath}\" ist im Abschnitt [General] kein DataDir eingetragen.";
            }

            return $"Die Datei \"{((DbIniMissing)iniConfiguration).DbIniPath}\" wurde nicht gefunden.";
        }

        /// <summary>
        /// While a job runs or a load is under way, no command can start, Refresh included.
        /// </summary>
        private bool CanRunJob()
        {
            return !IsBusy && !IsLoading;
        }

        /// <summary>
        /// Instance jobs also need a selection, so they stay disabled while the list is empty.
        /// </summary>
        private bool CanRunJobOnSelectedInstance()
        {
            return CanRunJob() && SelectedSqlServerInstance != null;
        }

        private Task RunJobOnSelectedInstanceAsync(Func<SqlServerInstance, IProgress<int>, IProgress<bool>, Task> job)
        {
            // The instance is fixed when the command starts, so a selection changed by the user or
            // by the reload during the job does not change which instance the job works on.
            SqlServerInstance sqlServerInstance = SelectedSqlServerInstance;

            return RunJobAsync((downloadProgress, installationProgress) => job(sqlServerInstance, downloadProgress, installationProgress));
        }

        /// <summary>
        /// Runs a job with progress reported into DownloadProgress and IsInstalling, shows a
        /// failure and reloads afterwards either way, since a failed job may have changed part of
        /// the configuration.
        /// </summary>
        private async Task RunJobAsync(Func<IProgress<int>, IProgress<bool>, Task> job)
        {
            // Created here on the UI thread, so the reports arrive on it.
            Progress<int> downloadProgress = new Progress<int>(value => DownloadProgress = value);
            Progress<bool> installationProgress = new Progress<bool>(value => IsInstalling = value);

            // Set before the job starts, so CanRunJob refuses any further command while it runs.
            IsBusy = true;

            try
            {
                await job(downloadProgress, installationProgress);
            }
            catch (Exception ex)
            {
                // The exception is shown and not rethrown, so the reset and the reload below still
                // run after a failure.
                ShowError(ex);
            }

            // Reset so that a value left at, for example, 73 percent by a failed download does not
            // show during the next job, and so the installation indicator ends off even if the job
            // never reported false.
            DownloadProgress = 0;
            IsInstalling = false;

            // IsBusy is cleared only after this reload, so no command can start against the state
            // from before the job.
            await LoadDataAsync();

            IsBusy = false;
        }

        /// <summary>
        /// For synchronous actions: a failure is shown as an error, and unlike RunJobAsync nothing
        /// is reloaded afterwards.
        /// </summary>
        private void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void RestartOperatingSystem()
        {
            // No is the default result, so the restart happens only when the user explicitly
            // answers Yes.
            if (_messageBoxService.ShowMessage("Der Computer wird jetzt neu gestartet. Nicht gespeicherte Daten gehen verloren. Fortfahren?",
                "Computer neu starten", MessageButton.YesNo, MessageIcon.Question, MessageResult.No) == MessageResult.Yes)
            {
                // Goes through Run, so an error from the restart call is shown instead of escaping
                // the command.
                Run(_dmsPlusConfigurator.RestartOperatingSystem);
            }
        }

        /// <summary>
        /// Disposing the Process object right away does not end the started viewer; an exception
        /// from starting it reaches Run, which shows it.
        /// </summary>
        private void OpenSetupManual()
        {
            // Opened through the shell, so the default PDF viewer or browser shows it.
            using (Process.Start(new ProcessStartInfo(_dmsPlusConfigurator.GetSetupManualUri().AbsoluteUri) { UseShellExecute = true }))
            {
            }
        }
    }
}
