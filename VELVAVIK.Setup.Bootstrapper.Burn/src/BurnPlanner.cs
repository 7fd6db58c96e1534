using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using VELVAVIK.Setup.Bootstrapper.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;

namespace VELVAVIK.Setup.Bootstrapper.Burn
{
    /// <summary>
    /// Plans a bundle of packages and their features to install.
    /// </summary>
    public class BurnPlanner : BurnActionEventHandler, IDisposable
    {
        #region Private Fields

        private readonly BurnContext _context; // The Burn bootstrapper application context.
        private Bundle _bundle; // The bootstrapper bundle to plan.
        private ManualResetEventSlim _wait; // Is signaled, when planning is complete.
        private bool disposedValue; // Is true, when instance is disposed.
        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Constructs a new <see cref="BurnPlanner"/> object.
        /// </summary>
        /// <param name="context">the Burn bootstrapper application context, that provides access to the Burn engine.</param>
        /// <exception cref="ArgumentNullException"><paramref name="context"/> is null.</exception>
        public BurnPlanner(BurnContext context)
               : this(context, null)
        {
        }

        /// <summary>
        /// Constructs a new <see cref="BurnPlanner"/> object.
        /// </summary>
        /// <param name="context">the Burn bootstrapper application context, that provides access to the Burn engine.</param>
        /// <param name="logger">the logger to log planner events.</param>
        /// <exception cref="ArgumentNullException"><paramref name="context"/> is null.</exception>
        public BurnPlanner(BurnContext context, ILogger logger)
            :base(logger)
        {
            _context = context ?? throw new ArgumentNullException(nameof(context));
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Plans the bundle's packages and features for installation.
        /// </summary>
        /// <param name="bundle">The planjob containing the packages and features.</param>
        /// <exception cref="PlanningException">Occurs if some error in the planning phase happened.</exception>
        public void Plan(Bundle bundle)
        {
            // Save the bundle for event handler accesss.
            _bundle = bundle;

            // We first add the event handlers then throwing the planning action to the Burn engine.
            AddHandlers();
            _wait = new ManualResetEventSlim(false);
            _context.BA.Engine.Plan(bundle.Action.ToBurnLaunchAction());

            // Wait for the event callback PlanComplete() that does a _wait.Set() signal.
            _wait.Wait();

            // We can now release all Wait resources and remove the event handlers.
            _wait.Dispose();
            RemoveHandlers();

            // Throw possible Exceptions that occurred in the event handlers.
            if (OccurredException != null)
            {
                throw OccurredException;
            }
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Adds the needed Bootstrapper event handlers to the Burn Bootstrapper engine.
        /// </summary>
        private void AddHandlers()
        {
            _context.BA.PlanRelatedBundle += PlanRelatedBundle;
            _context.BA.PlanPackageBegin += PlanPackageBegin;
            _context.BA.PlanMsiFeature += PlanMsiFeature;
            _context.BA.PlanPackageComplete += PlanPackageComplete;
            _context.BA.PlanComplete += PlanComplete;
        }

        /// <summary>
        /// Removes the needed Bootstrapper event handlers to the Burn Bootstrapper engine.
        /// </summary>
        private void RemoveHandlers()
        {
            _context.BA.PlanRelatedBundle -= PlanRelatedBundle;
            _context.BA.PlanPackageBegin -= PlanPackageBegin;
            _context.BA.PlanMsiFeature -= PlanMsiFeature;
            _context.BA.PlanPackageComplete -= PlanPackageComplete;
            _context.BA.PlanComplete -= PlanComplete;
        }
        /// <summary>
        /// Determine the right execution item state for logging, specific behaviours.
        /// </summary>
        /// <param name="item">The installable item, that is determine its action</param>
        /// <param name="logExecAction">The read execution state from log file</param>
        /// <returns></returns>
        private ExecutionAction GetRightActionState(InstallableItem item, ExecutionAction logExecAction) 
        {
            // We get "Install" from Logfile, but the state should not be "Install",
            // then we get Repair instead of install!
            if (logExecAction == ExecutionAction.Install
                && item.CurrentState == VELVAVIKInstallState.Present)
            {
                return ExecutionAction.Repair;
            }

            // We get "Uninstall", but we get "Nothing" from Core Packages List due to the reasons,that the package/feature is not in the package list (Exmaple: Including runtime for .NET Framework 4.8)        
            if (item.CurrentState == VELVAVIKInstallState.Present
                && item.RequestState == VELVAVIKInstallState.Absent)
            {
                return ExecutionAction.Uninstall;
            }

            // in all other cases:
            return logExecAction;
        }

        /// <summary>
        /// Adjusts the related bundle execution action of the planned action of equal packages,
        /// because Burn plans to upgrade the existing package, but we wanna uninstall this particular appliaction first.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PlanRelatedBundle(object sender, PlanRelatedBundleEventArgs e)
        {
            // Handle all internal exceptions
            SafeBurnEventMethodExecution(() =>
            {
                // Only the related bundle whose ProductCode equals the engine's BundleId is
                // changed. It is changed only if that bundle's operation is Uninstall. All other
                // related bundles keep the state the engine planned.
                if (_bundle.RelatedBundle != null
                    && _bundle.RelatedBundle.ProductCode == e.BundleId
                    && _bundle.RelatedBundle.Operation == RelatedBundleOperation.Uninstall)
                {
                    e.State = RequestState.Absent;
                }
            });
        }

        /// <summary>
        /// Adjusts the package execution action based on the evaluation conditions, defined in the Burn Bundle UX Extension.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PlanPackageBegin(object sender, PlanPackageBeginEventArgs e)
        {
            // Handle all internal exceptions
            SafeBurnEventMethodExecution(() =>
            {
                // Get the correct package.
                var package = _bundle.Packages.FirstOrDefault(p => p.Id == e.PackageId);
                // A package that is not in _bundle keeps the state the engine chose.
                if (package != null)
                {
                    e.State = package.RequestState.ToBurnRequestState();
                }
            });
        }

        /// <summary>
        /// Adjusts the package execution action based on the evaluation conditions, defined in the Burn Bundle UX Extension.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PlanMsiFeature(object sender, PlanMsiFeatureEventArgs e)
        {
            // Handle all internal exceptions
            SafeBurnEventMethodExecution(() =>
            {
                // Get the correct package.
                var msiPackage = _bundle.Packages.FirstOrDefault(p => p.Id == e.PackageId) as MsiPackage;

                // The "as" cast yields null for packages that are not MsiPackage. Their features
                // are left to the engine.
                if (msiPackage != null)
                {
                    // Get the correct feature.
                    var feature = msiPackage.GetFeature(e.FeatureId);

                    // An unknown feature keeps the state the engine chose.
                    if (feature != null)
                    {
                        e.State = feature.RequestState.ToBurnFeatureState();
                    }
                }
            });
        }

        /// <summary>
        /// Gets the execution actions of the features in a msi Package.
        /// </summary>
        /// <returns>A dictionary with all features as key and its execution state as value.</returns>
        private Dictionary<string, ExecutionAction> GetFeaturesExecutionActionByLog()
        {
            var featureActions = new Dictionary<string, ExecutionAction>();
            // Only lines written since the most recent "i204: Plan " line are looked at. Lines
            // from earlier planning runs in the same log are ignored.
            var lines = GetLogFileLinesOfLastPlanningAction();

            // Each pattern stops lazily at the first comma. For "Planned feature: Core, ...
            // execute action: AddLocal, ..." the results are "Core" and "AddLocal". If no comma
            // follows, the match is empty.
            var featureRegEx = new Regex(@"Planned feature: .*?(?=,)");
            var execActionRegEx = new Regex(@"execute action: .*?(?=,)");

            foreach (var line in lines)
            {
                if (line.Contains("i203: Planned feature: "))
                {
                    string featureName = featureRegEx.Match(line).Value.Replace("Planned feature: ", "").Trim();
                    string execAction = execActionRegEx.Match(line).Value.Replace("execute action: ", "").Trim();

                    // Enum.Parse throws when the text is empty or is not a FeatureAction name.
                    // This happens inside the SafeBurnEventMethodExecution call of
                    // PlanPackageComplete.
                    var featureAction = (Microsoft.Tools.WindowsInstallerXml.Bootstrapper.FeatureAction)Enum.Parse(
                                    typeof(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.FeatureAction), execAction);

                    // Add throws if the same feature name is logged twice in one planning run.
                    featureActions.Add(featureName, featureAction.ToExecutionAction());
                }
            }
            return featureActions;
        }

        /// <summary>
        /// Returns the log file lines from the last planning action.
        /// </summary>
        /// <returns></returns>
        private List<string> GetLogFileLinesOfLastPlanningAction()
        {
            var burnInfo = new BurnInfoService(_context);
            var logFile = new BurnLogFile(burnInfo.LogFile);
            List<string> logLines = new List<string>();
            
            // Walks the log from its end, so the lines come out newest first. The walk stops at
            // the most recent "i204: Plan " line and keeps it. If no such line exists, the whole
            // log is returned.
            foreach (string line in logFile.ReadBackwards())
            {
                if (line.Contains("i204: Plan "))
                {
                    logLines.Add(line);
                    break;
                }
                logLines.Add(line);
            }

            return logLines;
        }

        /// <summary>
        /// Adjusts the package execution action based on the evaluation conditions, defined in the Burn Bundle UX Extension. 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PlanPackageComplete(object sender, PlanPackageCompleteEventArgs e)
        {
            // Handle all internal exceptions
            SafeBurnEventMethodExecution(() =>
            {
                // Get the correct package.
                var package = _bundle.Packages.FirstOrDefault(p => p.Id == e.PackageId);

                if (package != null)
                {
                    // We have to adjust the action, because Bootstrapper may have set an action e.g. 'Install' stated in UpgradeCode
                    // but we want to actually 'Uninstall' because of, that the installed package/feature is not part of the new bundle,
                    // so the new bundle does not know anything and have planned nothing for execution.
                    package.ExecutionAction = GetRightActionState(package, e.Execute.ToExecutionAction());

                    // we decide, if it is an msi package
                    if (package is MsiPackage)
                    {
                        // The dictionary covers every feature logged in the run, not only this
                        // package's features. The Id lookup below keeps only the features of this
                        // package.
                        var totalFeatures = GetFeaturesExecutionActionByLog();
                        foreach(var featureAction in totalFeatures)
                        {
                            var feature = (package as MsiPackage).GetAllFeatures().FirstOrDefault(f => f.Id == featureAction.Key);
                            if (feature != null)
                            {
                                feature.ExecutionAction = GetRightActionState(feature, featureAction.Value);
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Signals the end of the planning phase.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PlanComplete(object sender, PlanCompleteEventArgs e)
        {

            // an error occured in the planning phase
            if (!BurnResult.Succeeded(e.Status))
            {
                // Planning failures are not thrown here. They are recorded and thrown later by
                // Plan, on the caller's thread.
                SetOrAddOccurredException(new PlanningException("Die Planungsphase konnte nicht erfolgreich abgeschlossen werden."));
            }
            // This is reached even when planning fails, so Plan never stays blocked on a failed
            // plan. The exception is recorded first, so Plan can see it once Wait returns.
            _wait.Set();
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // _wait may already have been disposed by Plan, which is harmless for
                    // ManualResetEventSlim. It is null if Plan was never called.
                    _wait?.Dispose();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);

        }
        #endregion Private Methods
    }
}
