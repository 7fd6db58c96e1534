/*
 * Runs a Burn bundle install and turns the engine's callbacks into this class's own progress,
 * message and completion events. Install logs package and feature states, gives subclasses hooks
 * before and after planning, plans, subscribes to the engine callbacks and then starts Apply.
 * While apply runs, handlers on the engine's thread record errors through the inherited
 * occurred-exception, raise cache, install, MSI-message, files-in-use, missing-source and rollback
 * events, and answer the engine's questions. Cancel only sets a flag, which most handlers read and
 * answer with Result.Cancel. ApplyComplete unsubscribes, calls OnInstalled and raises
 * InstallCompleted with the final result.
 */
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using VELVAVIK.Setup.Bootstrapper.Core;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using ErrorEventArgs = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ErrorEventArgs;
using ResultEventArgs = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ResultEventArgs;

namespace VELVAVIK.Setup.Bootstrapper.Burn
{
    /// <summary>
    /// Subclasses customise a run through the virtual hooks, which are called from Install and from
    /// the apply callbacks.
    /// </summary>
    public class BurnInstaller : BurnActionEventHandler, IInstaller, ICacheProgress, IInstallProgress, IInstallCancelable, IMsiMessageReceptive, INotifyRollback
    {
        /// <summary>
        /// ResolveSource answers at most this many source requests per package, counted since the
        /// last CachePackageBegin; with 3, calls one to three are handled and the fourth returns
        /// without setting a result.
        /// </summary>
        private const int MAX_RETRIES = 3;

        #region Properties, Fields

        protected readonly BurnContext _context;
        /// <summary>
        /// Searched by ExecutePackageComplete for a package's execution action and given to the
        /// exception factory.
        /// </summary>
        protected Bundle _bundle;

        public bool IsBusy { get; private set; }
        public bool IsCompleted { get; private set; }

        /// <summary>
        /// Set by Cancel only while IsBusy is true; read by CheckIfCancelIsRequested and by
        /// ApplyComplete to report Cancelled when apply did not succeed.
        /// </summary>
        private bool _installCancellationRequested = false;
        private IntPtr _windowHandle = IntPtr.Zero;
        /// <summary>
        /// Set by CacheAcquireBegin from the operation type and reused by each CacheAcquireProgress
        /// event that follows it.
        /// </summary>
        private bool _isPackageDownloading;

        private bool _isRollback;
        public bool IsRollback
        {
            get => _isRollback;
            // Raises Rollback only on a change from false to true, so repeated true assignments
            // raise it once; no shown code sets it back to false.
            private set
            {
                if (_isRollback != value)
                {
                    _isRollback = value;

                    if (_isRollback)
                    {
                        Rollback?.Invoke(this, new RollbackEventArgs());
                    }
                }
            }
        }

        /// <summary>
        /// Last package id seen in ExecutePackageBegin, used by ExecuteComplete for its final 100
        /// percent event; null if no package began.
        /// </summary>
        private string _currentPackage;

        /// <summary>
        /// Incremented before the limit check in ResolveSource and reset to zero in
        /// CachePackageBegin.
        /// </summary>
        private int _retryCount = 0;

        public event EventHandler<CacheProgressChangedEventArgs> CacheProgressChanged;

        public event EventHandler<InstallProgressChangedEventArgs> InstallProgressChanged;

        public event EventHandler<InstallCompletedEventArgs> InstallCompleted;

        public event EventHandler<MsiInfoReceivedEventArgs> MsiInfoReceived;

        public event EventHandler<MsiWarningReceivedEventArgs> MsiWarningReceived;

        public event EventHandler<FilesInUseEventArgs> FilesInUse;

        public event EventHandler<SourceNotFoundEventArgs> SourceNotFound;

        public event EventHandler<RollbackEventArgs> Rollback;

        #endregion

        public BurnInstaller(BurnContext context, Bundle bundle)
            : this(context, bundle, null)
        {
        }

        /// <summary>
        /// A null logger is accepted; logging in this class goes through null-conditional calls.
        /// </summary>
        public BurnInstaller(BurnContext context, Bundle bundle, ILogger logger)
            : this(context, bundle, logger, IntPtr.Zero)
        {
        }

        /// <summary>
        /// The window handle is passed unchanged to Engine.Apply; the shorter constructors pass
        /// IntPtr.Zero.
        /// </summary>
        public BurnInstaller(BurnContext context, Bundle bundle, ILogger logger, IntPtr windowHandle)
            : base(logger)
        {
            _context = context ?? throw new ArgumentNullException(nameof(context));
            _bundle = bundle ?? throw new ArgumentNullException(nameof(bundle));
            this._windowHandle = windowHandle;
        }

        /// <summary>
        /// Planning has to finish before Apply, and handlers are attached only after planning, so
        /// this class does not see planning callbacks. The outcome arrives later through
        /// InstallCompleted, not as a return value.
        /// </summary>
        public void Install()
        {
            LogBundleStates(_bundle);

            // One variable service instance is shared by both hooks, so BeforePlan and AfterPlan
            // work on the same object.
            BurnVariableService variableService = new BurnVariableService(_context);
            BeforePlan(variableService);

            BurnPlanner burnPlanner = new BurnPlanner(_context, _logger);
            burnPlanner.Plan(_bundle);

            AfterPlan(variableService);

            AddEventHandlers();

            // Until this line Cancel returns true without recording a request. Set before Apply,
            // so an apply that completes on the engine thread first is not marked busy afterwards.
            IsBusy = true;

            _context.BA.Engine.Apply(_windowHandle);
        }

        /// <summary>
        /// Returns true when no apply is running, so the caller can treat cancel as done; returns
        /// false when the request was recorded and will be answered at the next callback that
        /// checks the flag.
        /// </summary>
        public bool Cancel()
        {
            if (!IsBusy)
                return true;

            _installCancellationRequested = true;
            return false;
        }

        protected virtual void BeforePlan(BurnVariableService variableService)
        {
        }

        protected virtual void AfterPlan(BurnVariableService variableService)
        {
        }

        protected virtual void OnInstalled()
        {
        }

        protected virtual void OnExecutePackageComplete(string packageId, ExecutionAction? action)
        {
        }

        protected virtual void OnExecutePackageComplete_Error(string packageId, ExecutionAction? action, int status)
        {
        }

        /// <summary>
        /// Only callbacks whose arguments derive from ResultEventArgs can carry an answer back to
        /// the engine; other argument types are left unchanged even when cancel was requested.
        /// </summary>
        private void CheckIfCancelIsRequested(EventArgs e)
        {
            if (!_installCancellationRequested)
                return;

            ResultEventArgs resultEventArgs = e as ResultEventArgs;
            if (resultEventArgs != null)
            {
                resultEventArgs.Result = Result.Cancel;
            }
        }

        /// <summary>
        /// Each subscription here has a matching removal in RemoveEventHandlers, called from
        /// ApplyComplete; a handler added only here would stay attached to the BA after apply ends.
        /// </summary>
        private void AddEventHandlers()
        {
            _context.BA.Error += Error;
            _context.BA.ResolveSource += ResolveSource;

            _context.BA.CachePackageBegin += CachePackageBegin;
            _context.BA.CacheAcquireBegin += CacheAcquireBegin;
            _context.BA.CacheAcquireProgress += CacheAcquireProgress;
            _context.BA.CacheAcquireComplete += CacheAcquireComplete;
            _context.BA.CachePackageComplete += CachePackageComplete;

            _context.BA.ExecuteMsiMessage += ExecuteMsiMessage;
            _context.BA.ExecuteFilesInUse += ExecuteFilesInUse;
            _context.BA.ExecutePackageBegin += ExecutePackageBegin;
            _context.BA.ExecutePackageComplete += ExecutePackageComplete;
            _context.BA.ExecuteProgress += ExecuteProgress;
            _context.BA.ExecuteComplete += ExecuteComplete;

            _context.BA.Progress += Progress;

            _context.BA.ApplyComplete += ApplyComplete;
        }

        private void RemoveEventHandlers()
        {
            _context.BA.Error -= Error;
            _context.BA.ResolveSource -= ResolveSource;

            _context.BA.CachePackageBegin -= CachePackageBegin;
            _context.BA.CacheAcquireBegin -= CacheAcquireBegin;
            _context.BA.CacheAcquireProgress -= CacheAcquireProgress;
            _context.BA.CacheAcquireComplete -= CacheAcquireComplete;
            _context.BA.CachePackageComplete -= CachePackageComplete;

            _context.BA.ExecuteMsiMessage -= ExecuteMsiMessage;
            _context.BA.ExecuteFilesInUse -= ExecuteFilesInUse;
            _context.BA.ExecutePackageBegin -= ExecutePackageBegin;
            _context.BA.ExecutePackageComplete -= ExecutePackageComplete;
            _context.BA.ExecuteProgress -= ExecuteProgress;
            _context.BA.ExecuteComplete -= ExecuteComplete;

            _context.BA.Progress -= Progress;

            _context.BA.ApplyComplete -= ApplyComplete;
        }

        #region Logging

        /// <summary>
        /// Writes one verbose line per package with its current and requested state, plus one line
        /// per feature for MSI packages.
        /// </summary>
        private void LogBundleStates(Bundle bundle)
        {
            foreach (Package package in bundle.Packages)
            {
                _logger?.WriteEntry(LogEntryType.Verbose, $"{package.GetType().Name} '{package.Id}': current: {package.CurrentState}, request: {package.RequestState}");
                var msiPackage = package as MsiPackage;

                if (msiPackage != null)
                {
                    foreach (Feature feature in msiPackage.GetAllFeatures())
                    {
                        _logger?.WriteEntry(LogEntryType.Verbose, $"{feature.GetType().Name} '{feature.Id}': current: {feature.CurrentState}, request: {feature.RequestState}");
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Builds an exception from the engine status and the package or container id, then records
        /// it; ApplyComplete passes a null id when the failure has no package.
        /// </summary>
        private void SetOrAddBurnException(int status, string packageOrContainerId)
        {
            BurnExceptionFactory exceptionFactory = new BurnExceptionFactory(_bundle, this._context);
            SetOrAddOccurredException(exceptionFactory.CreateException(status, packageOrContainerId));
        }

        #region Event Handlers

        /// <summary>
        /// If MessageParser recognises the error, an MSIException with the parsed message and stack
        /// trace is recorded, otherwise the raw error message is kept; e.Result is not touched, so
        /// the engine uses its default answer.
        /// </summary>
        private void Error(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ErrorEventArgs e)
        {
            MessageParser parser = new MessageParser();
            var result = parser.Parse(e);

            if (result != null)
            {
                SetOrAddOccurredException(new MSIException(result.Message, result.StackTrace));
            }
            else
            {
                SetOrAddOccurredException(new BurnErrorException(e.ErrorMessage));
            }
        }

        /// <summary>
        /// With a SourceNotFound subscriber, the subscriber can edit the sources and choose retry
        /// or download; without one, the engine is told to download whenever a non-blank download
        /// source exists. Beyond MAX_RETRIES the request is left unanswered.
        /// </summary>
        private void ResolveSource(object sender, ResolveSourceEventArgs e)
        {
            _retryCount++;
            if (_retryCount > MAX_RETRIES)
            {
                return;
            }

            if (SourceNotFound != null)
            {
                SourceNotFoundEventArgs args = new SourceNotFoundEventArgs(e.PackageOrContainerId, e.PayloadId, e.LocalSource, e.DownloadSource);
                SourceNotFound?.Invoke(this, args);

                // Only values the subscriber changed are sent to the engine, so unchanged sources
                // are not written again.
                if (e.LocalSource != args.LocalSource)
                {
                    _context.BA.Engine.SetLocalSource(e.PackageOrContainerId, e.PayloadId, args.LocalSource);
                }

                if (e.DownloadSource != args.DownloadSource)
                {
                    _context.BA.Engine.SetDownloadSource(e.PackageOrContainerId, e.PayloadId, args.DownloadSource, null, null);
                }

                // Results other than Retry and Download leave e.Result as the engine set it.
                switch (args.Result)
                {
                    case SourceNotFoundResult.Retry:
                        e.Result = Result.Retry;
                        break;

                    case SourceNotFoundResult.Download:
                        e.Result = Result.Download;
                        break;
                }

                return;
            }

            if (!string.IsNullOrWhiteSpace(e.DownloadSource))
            {
                e.Result = Result.Download;
            }
        }

        private void CachePackageBegin(object sender, CachePackageBeginEventArgs e)
        {
            CheckIfCancelIsRequested(e);
            SafeBurnEventMethodExecution(() =>
            {
                // A new package starts its own count of source retries.
                _retryCount = 0;
                CacheProgressChanged?.Invoke(this, new CacheProgressChangedEventArgs(e.PackageId, false));
            });
        }

        private void CacheAcquireBegin(object sender, CacheAcquireBeginEventArgs e)
        {
            CheckIfCancelIsRequested(e);
            SafeBurnEventMethodExecution(() =>
            {
                // Only a Download operation marks the acquisition as downloading; every other
                // operation is reported as local caching.
                _isPackageDownloading = (e.Operation == CacheOperation.Download);
                CacheProgressChanged?.Invoke(this, new CacheProgressChangedEventArgs(e.PackageOrContainerId, _isPackageDownloading));
            });
        }

        private void CacheAcquireProgress(object sender, CacheAcquireProgressEventArgs e)
        {
            CheckIfCancelIsRequested(e);
            SafeBurnEventMethodExecution(() =>
            {
                // The downloading flag is not part of these arguments, so it comes from the
                // preceding CacheAcquireBegin.
                CacheProgressChanged?.Invoke(this, new CacheProgressChangedEventArgs(e.PackageOrContainerId, _isPackageDownloading, e.OverallPercentage, e.Progress, e.Total));
            });
        }

        private void CacheAcquireComplete(object sender, CacheAcquireCompleteEventArgs e)
        {
            CheckIfCancelIsRequested(e);
            // A failed acquisition records an exception but leaves e.Result unchanged, so the
            // engine decides whether to go on.
            if(IsErrorOccurred(e))
            {
                this.SetOrAddBurnException(e.Status, e.PackageOrContainerId);
            }
        }

        /// <summary>
        /// No cancel check here; this handler only records a caching failure for the package.
        /// </summary>
        private void CachePackageComplete(object sender, CachePackageCompleteEventArgs e)
        {
            if (IsErrorOccurred(e))
            {
                this.SetOrAddBurnException(e.Status, e.PackageId);
            }
        }

        /// <summary>
        /// Parsed messages come first: an MSIWarning goes to MsiWarningReceived and any other
        /// parsed result goes to MsiInfoReceived. An unparsed ActionStart uses its second data
        /// field, and every other unparsed message raises MsiInfoReceived with an empty string. For
        /// example, an ActionStart with one data item gives "".
        /// </summary>
        private void ExecuteMsiMessage(object sender, ExecuteMsiMessageEventArgs e)
        {
            CheckIfCancelIsRequested(e);

            string message = "";
            
            bool isWarning = false;

            var parser = new MessageParser();
            var result = parser.Parse(e);

            if (result != null)
            {
                if(result is MSIWarning warning)
                {
                    isWarning = true;
                }

                message = result.Message;
            }
            else if(e.MessageType == InstallMessage.ActionStart)
            {
                if (e.Data?.Count >= 2 && !string.IsNullOrWhiteSpace(e.Data[1]))
                    message = e.Data[1];
                else
                    message = "";
            }

            if (isWarning)
            {
                MsiWarningReceived?.Invoke(this, new MsiWarningReceivedEventArgs(message));
            }
            else
            {
                MsiInfoReceived?.Invoke(this, new MsiInfoReceivedEventArgs(message));
            }
        }

        /// <summary>
        /// Without a FilesInUse subscriber, e.Result is left unchanged and the engine handles the
        /// files itself.
        /// </summary>
        private void ExecuteFilesInUse(object sender, ExecuteFilesInUseEventArgs e)
        {
            if (FilesInUse != null)
            {
                //// Extract blocking process
                FilesInUseParser parser = new FilesInUseParser();
                List<BlockingProcess> blockingProcesses = parser.ExtractBlockingProcessesInfos(e.Files);

                FilesInUseEventArgs args = new FilesInUseEventArgs(e.PackageId, blockingProcesses);
                FilesInUse(this, args);

                // Abort is sent as Result.Cancel; any other choice leaves the engine's result in
                // place.
                switch (args.Result)
                {
                    case FilesInUseResult.Retry:
                        e.Result = Result.Retry;
                        break;

                    case FilesInUseResult.Ignore:
                        e.Result = Result.Ignore;
                        break;

                    case FilesInUseResult.Abort:
                        e.Result = Result.Cancel;
                        break;

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// A package begin with ShouldExecute false is taken as the start of rollback. From then on
        /// IsRollback stays true, and later progress events carry it.
        /// </summary>
        private void ExecutePackageBegin(object sender, ExecutePackageBeginEventArgs e)
        {
            CheckIfCancelIsRequested(e);
            SafeBurnEventMethodExecution(() =>
            {
                _currentPackage = e.PackageId;
                if (!e.ShouldExecute)
                {
                    IsRollback = true;
                }
            });
        }
        private void ExecutePackageComplete(object sender, ExecutePackageCompleteEventArgs e)
        {
            // Null when no bundle package has this id; the hooks then get a null action.
            ExecutionAction? action = _bundle.Packages.FirstOrDefault(p => p.Id == e.PackageId)?.ExecutionAction;

            // Failures both record an exception and go to the error hook with the raw status, so
            // subclasses see the status too.
            if (IsErrorOccurred(e))
            {
                SetOrAddBurnException(e.Status, e.PackageId);
                OnExecutePackageComplete_Error(e.PackageId, action, e.Status);
            }
            else
            {
                OnExecutePackageComplete(e.PackageId, action);
            }
        }

        private void ExecuteProgress(object sender, ExecuteProgressEventArgs e)
        {
            CheckIfCancelIsRequested(e);
            SafeBurnEventMethodExecution(() =>
            {
                InstallProgressChanged?.Invoke(this, new InstallProgressChangedEventArgs(e.PackageId, e.OverallPercentage, IsRollback));
            });
        }

        /// <summary>
        /// Progress is passed to the parent process only when the bundle runs embedded; otherwise
        /// these overall progress events are only checked for cancellation.
        /// </summary>
        private void Progress(object sender, ProgressEventArgs e)
        {
            CheckIfCancelIsRequested(e);
            if (_context.BA.Command.Display == Display.Embedded)
            {
                _context.BA.Engine.SendEmbeddedProgress(e.ProgressPercentage, e.OverallPercentage);
            }
        }

        private void ExecuteComplete(object sender, ExecuteCompleteEventArgs e)
        {
            CheckIfCancelIsRequested(e);
            SafeBurnEventMethodExecution(() =>
            {
                // A final 100 percent event for the last package begun, with the current rollback
                // flag.
                InstallProgressChanged?.Invoke(this, new InstallProgressChangedEventArgs(_currentPackage, 100, IsRollback));
            });
        }

        /// <summary>
        /// A status failure is recorded only when no earlier exception exists, so a more specific
        /// package or MSI error is kept. IsBusy is cleared before handlers are removed, so a Cancel
        /// from now on returns true.
        /// </summary>
        private void ApplyComplete(object sender, ApplyCompleteEventArgs e)
        {
            if (OccurredException == null && IsErrorOccurred(e))
            {
                this.SetOrAddBurnException(e.Status, null);
            }

            IsBusy = false;
            RemoveEventHandlers();
            OnInstalled();

            InstallResult result;

            // Success takes priority over cancellation: if cancel was requested but the status
            // succeeds, the result is Succeeded. Cancelled is reported only when the status failed
            // and a cancel was recorded.
            bool isSucceeded = BurnResult.Succeeded(e.Status);

            if (isSucceeded)
                result = InstallResult.Succeeded;
            else if (_installCancellationRequested)
                result = InstallResult.Cancelled;
            else
                result = InstallResult.Failed;


            // Set before InstallCompleted is raised, so subscribers already see the installer as
            // completed.
            IsCompleted = true;
            InstallCompleted?.Invoke(this,
                new InstallCompletedEventArgs(result, OccurredException, e.Restart == ApplyRestart.RestartRequired, e.Status));
        }
        #endregion
    }
}
