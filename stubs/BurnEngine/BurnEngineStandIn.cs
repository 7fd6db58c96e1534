// Stand-in for the WiX 3 Burn engine (burn.exe), the native host program that loads a managed
// bootstrapper application through BootstrapperCore. Burn is not on this machine. This class
// implements BootstrapperCore's IBootstrapperEngine so the bootstrapper application runs under
// Mono: variables (get, set, contains), Log, and Detect, Plan and Apply, which call the
// application's IBootstrapperApplication callbacks in Burn's order from the engine's own thread.
// It works on the bundle a BootstrapperApplicationData.xml describes and on a simulated machine
// (installed packages and features, registered related bundles): Detect reports that machine,
// Plan derives the actions from the requested states, and Apply carries them out on it.
// Packages whose id is in FailingPackages fail with ERROR_INSTALL_FAILURE when executed.
// Quit ends the run with the code given; a Restart answer to ApplyComplete is recorded as the
// restart Burn would initiate.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace BurnEngine.Stub
{
    public sealed class BurnEngineStandIn : IBootstrapperEngine
    {
        private const int S_OK = 0;
        private const int E_NOTFOUND = unchecked((int)0x80070490);
        private const int E_MOREDATA = unchecked((int)0x800700EA);
        private const int E_INVALIDARG = unchecked((int)0x80070057);
        private const int E_FILENOTFOUND = unchecked((int)0x80070002);
        private const int E_INSTALLFAILURE = unchecked((int)0x80070643);
        private const int E_INSTALLUSEREXIT = unchecked((int)0x80070642);

        private static readonly XNamespace BaDataNs = "http://schemas.microsoft.com/wix/2010/BootstrapperApplicationData";

        #region Bundle and machine

        private sealed class ChainPackage
        {
            public string Id;
            public bool Permanent;
            public List<string> Features = new List<string>();
            public List<ChainPayload> Payloads = new List<ChainPayload>();
        }

        private sealed class ChainPayload
        {
            public string Id;
            public string Name;
            public string Container;
            public string DownloadUrl;
        }

        private sealed class PlannedPackage
        {
            public ActionState Execute;
            public Dictionary<string, FeatureAction> Features = new Dictionary<string, FeatureAction>();
        }

        public sealed class RelatedBundle
        {
            public string Id { get; set; }
            public Version Version { get; set; }
            public string Tag { get; set; } = "";
            public RelationType RelationType { get; set; } = RelationType.Upgrade;
        }

        private readonly List<ChainPackage> _chain;
        private readonly Version _bundleVersion;

        /// <summary>Package ids installed on the simulated machine.</summary>
        public HashSet<string> InstalledPackages { get; } = new HashSet<string>();

        /// <summary>Installed features, as "PackageId/FeatureId".</summary>
        public HashSet<string> InstalledFeatures { get; } = new HashSet<string>();

        /// <summary>Bundles registered on the simulated machine.</summary>
        public List<RelatedBundle> RelatedBundles { get; } = new List<RelatedBundle>();

        /// <summary>Ids of the packages whose execution fails.</summary>
        public HashSet<string> FailingPackages { get; } = new HashSet<string>();

        #endregion

        private readonly Dictionary<string, object> _variables = new Dictionary<string, object>();
        private readonly Dictionary<string, string> _localSources = new Dictionary<string, string>();
        private readonly Dictionary<string, string> _downloadSources = new Dictionary<string, string>();
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private readonly ManualResetEventSlim _quit = new ManualResetEventSlim(false);
        private readonly Dictionary<string, PlannedPackage> _plan = new Dictionary<string, PlannedPackage>();
        private readonly List<RelatedBundle> _relatedBundlesToRemove = new List<RelatedBundle>();
        private readonly string _cacheFolder;
        private readonly string _logFile;
        private readonly string _sourceFolder;
        private IBootstrapperApplication _ba;
        private LaunchAction _action;

        /// <summary>The application's answer to the last ApplyComplete.</summary>
        private Result? _applyCompleteResult;

        /// <summary>The code the application passed to Quit; null while running.</summary>
        public int? ExitCode { get; private set; }

        /// <summary>True when Burn would have restarted the machine after Quit.</summary>
        public bool RestartInitiated { get; private set; }

        /// <summary>
        /// workFolder plays the folder of the bundle executable (source of external payloads) and
        /// holds the engine log and the package cache.
        /// </summary>
        public BurnEngineStandIn(string baDataFile, Version bundleVersion, string workFolder)
        {
            _bundleVersion = bundleVersion;
            var xml = XElement.Load(baDataFile);
            _chain = xml.Elements(BaDataNs + "WixPackageProperties").Select(p => new ChainPackage
            {
                Id = (string)p.Attribute("Package"),
                Permanent = (string)p.Attribute("Permanent") == "yes",
            }).ToList();
            foreach (var package in _chain)
            {
                package.Features = xml.Elements(BaDataNs + "WixPackageFeatureInfo")
                    .Where(f => (string)f.Attribute("Package") == package.Id)
                    .Select(f => (string)f.Attribute("Feature")).ToList();
                package.Payloads = xml.Elements(BaDataNs + "WixPayloadProperties")
                    .Where(f => (string)f.Attribute("Package") == package.Id)
                    .Select(f => new ChainPayload
                    {
                        Id = (string)f.Attribute("Payload"),
                        Name = (string)f.Attribute("Name"),
                        Container = (string)f.Attribute("Container"),
                        DownloadUrl = (string)f.Attribute("DownloadUrl"),
                    }).ToList();
            }

            _sourceFolder = workFolder;
            _cacheFolder = Path.Combine(workFolder, "Package Cache");
            _logFile = Path.Combine(workFolder, "Bundle.log");
            File.WriteAllText(_logFile, LogLine('i', 1, "Burn v3.14.1.0 (stand-in), path: " + Path.Combine(workFolder, "Setup.exe")));

            var properties = xml.Element(BaDataNs + "WixBundleProperties");
            _variables["WixBundleName"] = (string)properties?.Attribute("DisplayName") ?? "";
            _variables["WixBundleVersion"] = bundleVersion;
            _variables["WixBundleTag"] = "";
            // Fixed at 1 in this stub; Burn sets WixBundleElevated from whether the engine
            // actually runs elevated.
            _variables["WixBundleElevated"] = 1L;
            _variables["WixBundleLog"] = _logFile;
            _variables["WixBundleSourceProcessPath"] = Path.Combine(workFolder, "Setup.exe");
            _variables["WixBundleSourceProcessFolder"] = workFolder + Path.DirectorySeparatorChar;

            var engineThread = new Thread(() =>
            {
                foreach (var message in _queue.GetConsumingEnumerable())
                {
                    message();
                }
            }) { IsBackground = true, Name = "Burn engine" };
            engineThread.Start();
        }

        #region Loading the bootstrapper application

        /// <summary>
        /// As Burn starts a managed application: BootstrapperApplicationFactory creates it from the
        /// host section of the configuration, then OnStartup runs it.
        /// </summary>
        public BootstrapperApplication Start(LaunchAction action, Display display)
        {
            var command = CreateCommand(action, display);
            var ba = (BootstrapperApplication)new BootstrapperApplicationFactory().Create(this, ref command);
            _ba = ba;
            _ba.OnStartup();
            return ba;
        }

        /// <summary>
        /// Gives an application its engine and command the way BootstrapperApplicationFactory does,
        /// without running it.
        /// </summary>
        public void Load(BootstrapperApplication ba, LaunchAction action, Display display)
        {
            var engine = typeof(Engine).GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(IBootstrapperEngine) }, null)
                .Invoke(new object[] { this });
            var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            typeof(BootstrapperApplication).GetProperty("Engine", flags).SetValue(ba, engine);
            typeof(BootstrapperApplication).GetProperty("Command", flags).SetValue(ba, CreateCommand(action, display));
            _ba = ba;
        }

        /// <summary>
        /// Command keeps its values in private fields that only native Burn fills in.
        /// </summary>
        private static Command CreateCommand(LaunchAction action, Display display)
        {
            object command = default(Command);
            void Set(string field, object value) => typeof(Command).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(command, value);
            Set("action", action);
            Set("display", display);
            return (Command)command;
        }

        public bool WaitForQuit(TimeSpan timeout) => _quit.Wait(timeout);

        #endregion

        #region Detect

        public void Detect(IntPtr hwndParent)
        {
            _queue.Add(() =>
            {
                _action = _action == LaunchAction.Unknown ? CommandAction() : _action;
                _ba.OnDetectBegin(InstalledPackages.Count > 0, _chain.Count);
                foreach (var related in RelatedBundles.ToList())
                {
                    // Every related bundle is reported as per-machine (the true argument) in this
                    // stub, whereas Burn reports the scope each bundle was registered with.
                    _ba.OnDetectRelatedBundle(related.Id, related.RelationType, related.Tag, true, Engine.VersionToLong(related.Version), RelatedOperationOf(related));
                }
                foreach (var package in _chain)
                {
                    _ba.OnDetectPackageBegin(package.Id);
                    foreach (var feature in package.Features)
                    {
                        _ba.OnDetectMsiFeature(package.Id, feature, IsInstalled(package, feature) ? FeatureState.Local : FeatureState.Absent);
                    }
                    _ba.OnDetectPackageComplete(package.Id, S_OK, InstalledPackages.Contains(package.Id) ? PackageState.Present : PackageState.Absent);
                }
                _ba.OnDetectComplete(S_OK);
            });
        }

        private LaunchAction CommandAction() => ((BootstrapperApplication)_ba).Command.Action;

        private RelatedOperation RelatedOperationOf(RelatedBundle related)
        {
            switch (related.RelationType)
            {
                case RelationType.Upgrade:
                    if (_action == LaunchAction.Uninstall || related.Version == _bundleVersion)
                        return RelatedOperation.None;
                    return related.Version < _bundleVersion ? RelatedOperation.MajorUpgrade : RelatedOperation.Downgrade;
                case RelationType.Addon:
                case RelationType.Patch:
                    if (_action == LaunchAction.Uninstall)
                        return RelatedOperation.Remove;
                    return _action == LaunchAction.Repair ? RelatedOperation.Repair : RelatedOperation.Install;
                default:
                    return RelatedOperation.None;
            }
        }

        private bool IsInstalled(ChainPackage package, string feature) => InstalledFeatures.Contains(package.Id + "/" + feature);

        #endregion

        #region Plan

        public void Plan(LaunchAction action)
        {
            _queue.Add(() =>
            {
                _action = action;
                _plan.Clear();
                _relatedBundlesToRemove.Clear();
                SetVariable("WixBundleAction", (long)action);

                _ba.OnPlanBegin(_chain.Count);
                foreach (var related in RelatedBundles)
                {
                    var operation = RelatedOperationOf(related);
                    var state = operation == RelatedOperation.MajorUpgrade || operation == RelatedOperation.Remove ? RequestState.Absent : RequestState.None;
                    _ba.OnPlanRelatedBundle(related.Id, ref state);
                    if (state == RequestState.Absent)
                    {
                        _relatedBundlesToRemove.Add(related);
                    }
                }

                foreach (var package in _chain)
                {
                    bool installed = InstalledPackages.Contains(package.Id);
                    var defaultRequested = DefaultRequestState(package, installed);
                    var requested = defaultRequested;
                    _ba.OnPlanPackageBegin(package.Id, ref requested);

                    var planned = new PlannedPackage();
                    if (package.Features.Count > 0)
                    {
                        WriteLog('i', 204, $"Plan {package.Features.Count} msi features for package: {package.Id}");
                    }
                    foreach (var feature in package.Features)
                    {
                        var current = IsInstalled(package, feature) ? FeatureState.Local : FeatureState.Absent;
                        var defaultFeatureState = requested == RequestState.Absent ? FeatureState.Absent
                            : requested == RequestState.None ? current : FeatureState.Local;
                        var featureState = defaultFeatureState;
                        _ba.OnPlanMsiFeature(package.Id, feature, ref featureState);

                        var featureAction = current == FeatureState.Absent && featureState == FeatureState.Local ? FeatureAction.AddLocal
                            : current == FeatureState.Local && featureState == FeatureState.Absent ? FeatureAction.Remove
                            : current == FeatureState.Local && featureState == FeatureState.Local && requested == RequestState.Repair ? FeatureAction.Reinstall
                            : FeatureAction.None;
                        var rollbackAction = featureAction == FeatureAction.AddLocal ? FeatureAction.Remove
                            : featureAction == FeatureAction.Remove ? FeatureAction.AddLocal : FeatureAction.None;
                        planned.Features[feature] = featureAction;
                        WriteLog('i', 203, $"Planned feature: {feature}, state: {current}, default requested: {defaultFeatureState}, ba requested: {featureState}, execute action: {featureAction}, rollback action: {rollbackAction}");
                    }

                    planned.Execute = ExecuteAction(package, installed, requested, planned);
                    var rollback = planned.Execute == ActionState.Install ? ActionState.Uninstall
                        : planned.Execute == ActionState.Uninstall ? ActionState.Install
                        : planned.Execute == ActionState.Modify ? ActionState.Modify : ActionState.None;
                    _plan[package.Id] = planned;
                    WriteLog('i', 201, $"Planned package: {package.Id}, state: {(installed ? PackageState.Present : PackageState.Absent)}, default requested: {defaultRequested}, ba requested: {requested}, execute: {planned.Execute}, rollback: {rollback}");
                    _ba.OnPlanPackageComplete(package.Id, S_OK, installed ? PackageState.Present : PackageState.Absent, requested, planned.Execute, rollback);
                }
                _ba.OnPlanComplete(S_OK);
            });
        }

        private RequestState DefaultRequestState(ChainPackage package, bool installed)
        {
            switch (_action)
            {
                case LaunchAction.Install:
                    return RequestState.Present;
                case LaunchAction.Modify:
                    return installed ? RequestState.Present : RequestState.None;
                case LaunchAction.Repair:
                    return RequestState.Repair;
                case LaunchAction.Uninstall:
                    return package.Permanent ? RequestState.None : RequestState.Absent;
                default:
                    return RequestState.None;
            }
        }

        private static ActionState ExecuteAction(ChainPackage package, bool installed, RequestState requested, PlannedPackage planned)
        {
            switch (requested)
            {
                case RequestState.Present:
                    if (!installed)
                        return ActionState.Install;
                    return planned.Features.Values.Any(a => a != FeatureAction.None) ? ActionState.Modify : ActionState.None;
                case RequestState.Repair:
                    return installed ? ActionState.Repair : ActionState.Install;
                case RequestState.Absent:
                    return installed && !package.Permanent ? ActionState.Uninstall : ActionState.None;
                default:
                    return ActionState.None;
            }
        }

        #endregion

        #region Apply

        public void Apply(IntPtr hwndParent)
        {
            _queue.Add(() =>
            {
                var executing = _chain.Where(p => _plan.ContainsKey(p.Id) && _plan[p.Id].Execute != ActionState.None).ToList();
                if (_action == LaunchAction.Uninstall)
                {
                    executing.Reverse();
                }

                int hr = _ba.OnApplyBegin() == Result.Cancel ? E_INSTALLUSEREXIT : S_OK;
                if (hr == S_OK)
                {
                    _ba.OnRegisterBegin();
                    _ba.OnRegisterComplete(S_OK);
                    hr = Cache(executing.Where(p => _plan[p.Id].Execute != ActionState.Uninstall).ToList());
                }
                if (hr == S_OK)
                {
                    hr = Execute(executing);
                }
                if (_action == LaunchAction.Uninstall && hr == S_OK)
                {
                    _ba.OnUnregisterBegin();
                    _ba.OnUnregisterComplete(S_OK);
                }

                _applyCompleteResult = _ba.OnApplyComplete(hr, ApplyRestart.None);
            });
        }

        private int Cache(List<ChainPackage> packages)
        {
            int hr = S_OK;
            if (_ba.OnCacheBegin() == Result.Cancel)
            {
                hr = E_INSTALLUSEREXIT;
            }
            for (int i = 0; i < packages.Count && hr == S_OK; i++)
            {
                var package = packages[i];
                int overall = (i + 1) * 100 / packages.Count;
                // The package size passed here is always 0; Burn passes the total size the package
                // needs in the cache.
                if (_ba.OnCachePackageBegin(package.Id, package.Payloads.Count, 0) == Result.Cancel)
                {
                    hr = E_INSTALLUSEREXIT;
                    break;
                }
                foreach (var payload in package.Payloads)
                {
                    hr = Acquire(package, payload, overall);
                    if (hr != S_OK)
                        break;
                }
                _ba.OnCachePackageComplete(package.Id, hr, 0);
            }
            _ba.OnCacheComplete(hr);
            return hr;
        }

        /// <summary>
        /// Embedded payloads come out of the attached container, external ones are copied from the
        /// source folder or a source the application names. Downloads are not carried out: there
        /// is no network here, so a payload with a download source counts as downloaded.
        /// </summary>
        private int Acquire(ChainPackage package, ChainPayload payload, int overall)
        {
            string key = package.Id + "/" + payload.Id;
            CacheOperation operation;
            string source;
            while (true)
            {
                string localSource = _localSources.TryGetValue(key, out var local) ? local : Path.Combine(_sourceFolder, payload.Name);
                string downloadSource = _downloadSources.TryGetValue(key, out var url) ? url : payload.DownloadUrl;
                if (payload.Container != null)
                {
                    operation = CacheOperation.Extract;
                    source = payload.Container;
                    break;
                }
                if (File.Exists(localSource))
                {
                    operation = CacheOperation.Copy;
                    source = localSource;
                    break;
                }
                var answer = _ba.OnResolveSource(package.Id, payload.Id, localSource, downloadSource);
                if (answer == Result.Retry)
                    continue;
                if (answer == Result.Download && !string.IsNullOrEmpty(downloadSource))
                {
                    operation = CacheOperation.Download;
                    source = downloadSource;
                    break;
                }
                _ba.OnCacheAcquireComplete(package.Id, payload.Id, E_FILENOTFOUND, 0);
                return E_FILENOTFOUND;
            }

            if (_ba.OnCacheAcquireBegin(package.Id, payload.Id, operation, source) == Result.Cancel)
                return E_INSTALLUSEREXIT;
            long size = 0;
            // Only copied payloads are written into the cache folder in this stub; extracted and
            // downloaded payloads leave no file, whereas Burn places every acquired payload in the
            // package cache.
            if (operation == CacheOperation.Copy)
            {
                Directory.CreateDirectory(Path.Combine(_cacheFolder, package.Id));
                File.Copy(source, Path.Combine(_cacheFolder, package.Id, payload.Name), true);
                size = new FileInfo(source).Length;
            }
            if (_ba.OnCacheAcquireProgress(package.Id, payload.Id, size, size, overall) == Result.Cancel)
                return E_INSTALLUSEREXIT;
            _ba.OnCacheAcquireComplete(package.Id, payload.Id, S_OK, 0);
            // Verification always reports S_OK in this stub; Burn checks each cached payload
            // against its recorded hash or signature and fails on a mismatch.
            _ba.OnCacheVerifyBegin(package.Id, payload.Id);
            _ba.OnCacheVerifyComplete(package.Id, payload.Id, S_OK, 0);
            return S_OK;
        }

        private int Execute(List<ChainPackage> packages)
        {
            int hr = _ba.OnExecuteBegin(packages.Count) == Result.Cancel ? E_INSTALLUSEREXIT : S_OK;
            var installedPackages = new HashSet<string>(InstalledPackages);
            var installedFeatures = new HashSet<string>(InstalledFeatures);
            var executed = new List<ChainPackage>();

            for (int i = 0; i < packages.Count && hr == S_OK; i++)
            {
                var package = packages[i];
                int overall = (i + 1) * 100 / packages.Count;
                int packageHr = _ba.OnExecutePackageBegin(package.Id, true) == Result.Cancel
                    || _ba.OnExecuteProgress(package.Id, 0, overall - 100 / packages.Count) == Result.Cancel ? E_INSTALLUSEREXIT : S_OK;
                if (packageHr == S_OK && FailingPackages.Contains(package.Id))
                {
                    // The code and text are fixed in this stub; Burn passes the error message
                    // Windows Installer reported for the failing package.
                    _ba.OnError(ErrorType.WindowsInstaller, package.Id, 1603, "Fatal error during installation.", 0, 0, new string[0], 0);
                    packageHr = E_INSTALLFAILURE;
                }
                if (packageHr == S_OK)
                {
                    ExecuteOnMachine(package);
                    executed.Add(package);
                    if (_ba.OnExecuteProgress(package.Id, 100, overall) == Result.Cancel
                        || _ba.OnProgress(100, overall) == Result.Cancel)
                    {
                        packageHr = E_INSTALLUSEREXIT;
                    }
                }
                _ba.OnExecutePackageComplete(package.Id, packageHr, ApplyRestart.None, 0);
                hr = packageHr;
            }

            if (hr == S_OK)
            {
                foreach (var related in _relatedBundlesToRemove)
                {
                    _ba.OnExecutePackageBegin(related.Id, true);
                    RelatedBundles.Remove(related);
                    _ba.OnExecutePackageComplete(related.Id, S_OK, ApplyRestart.None, 0);
                }
            }
            else
            {
                // Rollback: the executed packages in reverse order, then the machine as it was.
                for (int i = executed.Count - 1; i >= 0; i--)
                {
                    _ba.OnExecutePackageBegin(executed[i].Id, false);
                    _ba.OnExecutePackageComplete(executed[i].Id, S_OK, ApplyRestart.None, 0);
                }
                InstalledPackages.Clear();
                InstalledPackages.UnionWith(installedPackages);
                InstalledFeatures.Clear();
                InstalledFeatures.UnionWith(installedFeatures);
            }

            _ba.OnExecuteComplete(hr);
            return hr;
        }

        private void ExecuteOnMachine(ChainPackage package)
        {
            var planned = _plan[package.Id];
            if (planned.Execute == ActionState.Uninstall)
            {
                InstalledPackages.Remove(package.Id);
                InstalledFeatures.RemoveWhere(f => f.StartsWith(package.Id + "/", StringComparison.Ordinal));
                return;
            }
            InstalledPackages.Add(package.Id);
            foreach (var feature in planned.Features)
            {
                if (feature.Value == FeatureAction.AddLocal)
                    InstalledFeatures.Add(package.Id + "/" + feature.Key);
                else if (feature.Value == FeatureAction.Remove)
                    InstalledFeatures.Remove(package.Id + "/" + feature.Key);
            }
        }

        #endregion

        #region Quit and sources

        public void Quit(int dwExitCode)
        {
            // Queued like Burn's WM_QUIT, so it runs after a pending ApplyComplete has its answer.
            _queue.Add(() =>
            {
                ExitCode = dwExitCode;
                RestartInitiated = _applyCompleteResult == Result.Restart;
                _queue.CompleteAdding();
                _quit.Set();
            });
        }

        public void SetLocalSource(string wzPackageOrContainerId, string wzPayloadId, string wzPath)
        {
            _localSources[wzPackageOrContainerId + "/" + wzPayloadId] = wzPath;
        }

        public void SetDownloadSource(string wzPackageOrContainerId, string wzPayloadId, string wzUrl, string wzUser, string wzPassword)
        {
            // The user name and password are ignored in this stub; Burn keeps them to authenticate
            // the download.
            _downloadSources[wzPackageOrContainerId + "/" + wzPayloadId] = wzUrl;
        }

        public void SendEmbeddedProgress(int dwProgressPercentage, int dwOverallProgressPercentage, out int pnResult)
        {
            // No parent process is embedding this engine.
            pnResult = 0;
        }

        public void SendEmbeddedError(int dwErrorCode, string wzMessage, int dwUIHint, out int pnResult)
        {
            pnResult = 0;
        }

        public void GetPackageCount(out int pcPackages)
        {
            pcPackages = _chain.Count;
        }

        #endregion

        #region Log

        public void Log(LogLevel level, string wzMessage)
        {
            WriteLog(level == LogLevel.Error ? 'e' : 'i', 0, wzMessage);
        }

        private void WriteLog(char type, int id, string message)
        {
            lock (_logFile)
                File.AppendAllText(_logFile, LogLine(type, id, message));
        }

        private static string LogLine(char type, int id, string message)
        {
            return string.Format(CultureInfo.InvariantCulture, "[{0:X4}:{1:X4}][{2:yyyy-MM-ddTHH:mm:ss}]{3}{4:000}: {5}{6}",
                System.Diagnostics.Process.GetCurrentProcess().Id & 0xFFFF, Thread.CurrentThread.ManagedThreadId & 0xFFFF,
                DateTime.Now, type, id, message, Environment.NewLine);
        }

        #endregion

        #region Variables

        /// <summary>
        /// Like Burn, every defined variable can be read as text, whatever its type.
        /// </summary>
        public int GetVariableString(string wzVariable, IntPtr wzValue, ref int pcchValue)
        {
            if (!TryGetVariable(wzVariable, out object value))
                return E_NOTFOUND;
            string text = Convert.ToString(value, CultureInfo.InvariantCulture);
            if (wzValue == IntPtr.Zero || pcchValue <= text.Length)
            {
                pcchValue = text.Length + 1;
                return E_MOREDATA;
            }
            var chars = (text + "\0").ToCharArray();
            Marshal.Copy(chars, 0, wzValue, chars.Length);
            pcchValue = text.Length;
            return S_OK;
        }

        public int GetVariableNumeric(string wzVariable, out long pllValue)
        {
            pllValue = 0;
            if (!TryGetVariable(wzVariable, out object value))
                return E_NOTFOUND;
            if (value is long number)
            {
                pllValue = number;
                return S_OK;
            }
            return value is string text && long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out pllValue) ? S_OK : E_INVALIDARG;
        }

        public int GetVariableVersion(string wzVariable, out long pqwValue)
        {
            pqwValue = 0;
            if (!TryGetVariable(wzVariable, out object value))
                return E_NOTFOUND;
            if (value is Version version || (value is string text && Version.TryParse(text.TrimStart('v', 'V'), out version)))
            {
                pqwValue = Engine.VersionToLong(version);
                return S_OK;
            }
            if (value is long number)
            {
                pqwValue = number;
                return S_OK;
            }
            return E_INVALIDARG;
        }

        /// <summary>
        /// A null string unsets the variable.
        /// </summary>
        public void SetVariableString(string wzVariable, IntPtr wzValue)
        {
            if (wzValue == IntPtr.Zero)
            {
                lock (_variables)
                    _variables.Remove(wzVariable);
                return;
            }
            SetVariable(wzVariable, Marshal.PtrToStringUni(wzValue));
        }

        public void SetVariableNumeric(string wzVariable, long llValue) => SetVariable(wzVariable, llValue);

        public void SetVariableVersion(string wzVariable, long qwValue) => SetVariable(wzVariable, Engine.LongToVersion(qwValue));

        /// <summary>
        /// Keeps a variable with its type (string, long or Version).
        /// </summary>
        private void SetVariable(string name, object value)
        {
            lock (_variables)
                _variables[name] = value;
        }

        private bool TryGetVariable(string name, out object value)
        {
            lock (_variables)
                return _variables.TryGetValue(name, out value);
        }

        #endregion

        #region Not used by the application

        /// <summary>
        /// Does nothing in this stub; Burn closes the splash screen it showed at launch.
        /// </summary>
        public void CloseSplashScreen()
        {
        }

        /// <summary>
        /// Returns S_OK without starting anything in this stub; Burn starts its elevated companion
        /// process, which can show a UAC prompt.
        /// </summary>
        public int Elevate(IntPtr hwndParent) => S_OK;

        /// <summary>
        /// Throws in this stub; Burn escapes the characters that formatted strings treat specially.
        /// </summary>
        public int EscapeString(string wzIn, StringBuilder wzOut, ref int pcchOut) => throw new NotSupportedException();

        /// <summary>
        /// Throws in this stub; Burn evaluates the condition against its variables and returns the
        /// result.
        /// </summary>
        public void EvaluateCondition(string wzCondition, out bool pf) => throw new NotSupportedException();

        /// <summary>
        /// Throws in this stub; Burn formats the string, replacing bracketed variable references
        /// with their values.
        /// </summary>
        public int FormatString(string wzIn, StringBuilder wzOut, ref int pcchOut) => throw new NotSupportedException();

        /// <summary>
        /// Throws in this stub; Burn launches the approved executable elevated with the given
        /// arguments.
        /// </summary>
        public void LaunchApprovedExe(IntPtr hwndParent, string wzApprovedExeForElevationId, string wzArguments, int dwWaitForInputIdleTimeout) => throw new NotSupportedException();

        /// <summary>
        /// Throws in this stub; Burn records the given update bundle as the update source.
        /// </summary>
        public void SetUpdate(string wzLocalSource, string wzDownloadSource, long qwValue, UpdateHashType hashType, byte[] rgbHash, int cbHash) => throw new NotSupportedException();

        #endregion
    }
}
