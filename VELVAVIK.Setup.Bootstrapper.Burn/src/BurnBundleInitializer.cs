// ReSharper disable once CheckNamespace
using System.Linq;
using VELVAVIK.Setup.Bootstrapper.Core;

namespace VELVAVIK.Setup.Bootstrapper.Burn
{
    /// <summary>
    /// Builds a Core.Bundle of type T from the bootstrapper application data, the detection results
    /// and the Burn launch command. Subclasses can step in through the protected On* hooks, which
    /// are called at fixed points while the bundle is built.
    /// </summary>
    public class BurnBundleInitializer<T> where T : Core.Bundle
    {
        protected readonly BurnContext _context;
        protected readonly ILogger _logger;
        /// <summary>
        /// Static, so one cached bundle is shared by every initializer built with the same T;
        /// initializers with different T each keep their own.
        /// </summary>
        private static T _bundle;
        private readonly BootstrapperApplicationDataParser _bootAppDataParser;

        /// <summary>
        /// When set, a detected upgrade bundle with the same version and no known operation is
        /// given the Install operation. SetInstallAction then turns an Install launch into
        /// Reinstall.
        /// </summary>
        public bool AllowSameVersionUpgrades { get; set; }

        /// <summary>
        /// Only context is checked for null. The logger is stored as given and later passed to
        /// DetectionController and BurnPlanner.
        /// </summary>
        public BurnBundleInitializer(BurnContext context, ILogger logger)
        {
            _context = context ?? throw new System.ArgumentNullException(nameof(context));
            _logger = logger;
            _bootAppDataParser = new BootstrapperApplicationDataParser();
        }

        /// <summary>
        /// Any exception from parsing, detection, the First lookups, construction or planning
        /// propagates to the caller.
        /// </summary>
        public T GetBundle()
        {
            // Detection, tree building and planning run only until a call for a given T succeeds.
            if (_bundle != null)
            {
                return _bundle;
            }
            var bundleInfoService = new BurnInfoService(_context);
            var bundleVersion = bundleInfoService.BundleVersionString;

            _bootAppDataParser.GetMbaPrereqPackages();
            var features = _bootAppDataParser.GetFeatures();
            var packages = _bootAppDataParser.GetPackages();
            
            // Runs before any detector, so an override can change the package templates that
            // detection and every later step see.
            OnDetect(packages);

            
            // Kept in its own variable because its results are read after detection to build the
            // related bundle info.
            var relatedBundleDetector = new RelatedBundleDetector();
            var detectors = new DetectorBase[] {
                new CurrentStatesDetector(),
                new PackageVersionDetector(_context),
                relatedBundleDetector,
            };
            var detectionController = new DetectionController(_context, detectors, _logger);
            detectionController.Detect(packages, features);
            // Must run before CreateFeatureTree: that call removes child features from the list,
            // and children left out here would get no versions. Feature versions are copied from
            // the package after detection, so they hold the detected values.
            SetMsiFeaturesVersions(features, packages);
            CreateFeatureTree(features);
            // By now the list holds only root features, so each package gets its top-level
            // features directly; nested ones are reached through their parents' Features.
            AddFeaturesToPackages(features, packages);

            var productionPackages = CreateProductionPackages(packages);
            var setupBundleVersion = new SetupVersion(bundleVersion);
            var relatedBundleInfo = CreateRelatedBundleInfo(relatedBundleDetector, new SetupVersion(bundleVersion));

            // T must have a public constructor taking these six arguments in this order, or
            // CreateInstance throws at run time.
            var bundle = (T)System.Activator.CreateInstance(typeof(T), _bootAppDataParser.Id, _bootAppDataParser.DisplayName,
                setupBundleVersion, _bootAppDataParser.UpgradeCode, productionPackages, relatedBundleInfo);
            // Runs after construction because it reads bundle.RelatedBundle, which comes from
            // relatedBundleInfo.
            SetInstallAction(_context, bundle);
           
            // Defaults are applied before OnPlanBundle, so an override can adjust request states
            // after the defaults and before BurnPlanner sees them.
            new RequestStatesDefaultsService(bundle).SetDefaultStates();
            OnPlanBundle(bundle);
            var planner = new BurnPlanner(_context, _logger);
            planner.Plan(bundle);
            OnBundleCreated(bundle);

            // Kept only once built and planned, so a failed call does not leave an unplanned bundle
            // for later calls.
            _bundle = bundle;
            return _bundle;
        }

        protected virtual void OnDetect(System.Collections.Generic.List<PackageTemplate> packageTemplates)
        {
        }

        protected virtual void OnCreatePackage(PackageTemplate package)
        {
        }

        protected virtual void OnCreateFeature(FeatureTemplate feature)
        {
        }

        protected virtual void OnPlanBundle(T bundle)
        {
        }

        protected virtual void OnBundleCreated(T bundle)
        {
        }

        /// <summary>
        /// Scans the 32-bit registry view of the machine-wide uninstall entries. It returns the
        /// BundleVersion of the first entry whose BundleUpgradeCode parses to upgradeCode and whose
        /// version also parses. It returns null if no entry matches.
        /// </summary>
        protected System.Version FindInstalledBundleVersion(System.Guid upgradeCode)
        {
            using (var hklm =
                Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine,
                    Microsoft.Win32.RegistryView.Registry32))
            {
                using (var uninstallKey = hklm.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall"))
                {
                    foreach (var subkeyName in uninstallKey.GetSubKeyNames())
                    {
                        using (var subkey = uninstallKey.OpenSubKey(subkeyName))
                        {
                            // Entries without this value are skipped, and so are entries that are
                            // not bundles.
                            var bundleUpgradeCode = subkey.GetValue("BundleUpgradeCode");
                            if (bundleUpgradeCode != null)
                            {
                                string bundleUpgradeCodeString;
                                // A multi-string value uses its first element, and a plain string
                                // is used as is. An empty array or any other value type goes to
                                // the continue branch.
                                if (bundleUpgradeCode is string[] arrayCode && arrayCode.Length > 0)
                                {
                                    bundleUpgradeCodeString = arrayCode[0];
                                }
                                else if (bundleUpgradeCode is string singleCode)
                                {
                                    bundleUpgradeCodeString = singleCode;
                                }
                                else
                                {
                                    continue;
                                }
                                
                                if (System.Guid.TryParse(bundleUpgradeCodeString, out var installedBundleUpgradeCode) &&
                                    upgradeCode == installedBundleUpgradeCode)
                                {
                                    if (System.Version.TryParse(subkey.GetValue("BundleVersion")?.ToString(),
                                        out var installedBundleVersion))
                                    {
                                        return installedBundleVersion;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return null;
        }

        private void SetMsiFeaturesVersions(System.Collections.Generic.List<FeatureTemplate> featureTemplates,
            System.Collections.Generic.List<PackageTemplate> packageTemplates)
        {
            foreach (var feature in featureTemplates)
            {
                // Every feature must belong to a package in the list, or First throws
                // InvalidOperationException.
                var package = packageTemplates.First(p => p.Package == feature.Package);
                feature.BundleVersion = package.BundleVersion;
                feature.InstalledVersion = package.InstalledVersion;
            }
        }

        private void CreateFeatureTree(System.Collections.Generic.List<FeatureTemplate> featureTemplates)
        {
            // The first pass links each child to its parent while every feature is still in the
            // flat list. Nesting of any depth is therefore built, whatever the order of the list.
            foreach (var feature in featureTemplates)
            {
                if (!string.IsNullOrEmpty(feature.Parent))
                {
                    // Throws if the parent feature is absent. A feature may therefore name only a
                    // parent of its own package that appears in the same list; feature ids are
                    // unique only within their package.
                    var parentFeature = featureTemplates.First(f => f.Package == feature.Package && f.Feature == feature.Parent);
                    parentFeature.Features.Add(feature);
                }
            }

            // The loop walks backward so that removing an item does not shift the items still to
            // be visited. Only root features, those with an empty Parent, remain.
            for (var i = featureTemplates.Count - 1; i >= 0; i--)
            {
                if (!string.IsNullOrEmpty(featureTemplates[i].Parent))
                {
                    featureTemplates.Remove(featureTemplates[i]);
                }
            }
        }

        private void AddFeaturesToPackages(System.Collections.Generic.List<FeatureTemplate> featureTemplates,
            System.Collections.Generic.List<PackageTemplate> packageTemplates)
        {
            foreach (var feature in featureTemplates)
            {
                var package = packageTemplates.First(p => p.Package == feature.Package);
                package.Features.Add(feature);
            }
        }

        /// <summary>
        /// OnCreatePackage sees each template just before it is turned into a package. Templates
        /// whose PackageType is neither Exe nor Msi produce no package.
        /// </summary>
        private System.Collections.Generic.List<Core.Package> CreateProductionPackages(
            System.Collections.Generic.List<PackageTemplate> packageTemplates)
        {
            var packages = new System.Collections.Generic.List<Core.Package>();
            {
                foreach (var packageTemplate in packageTemplates)
                {
                    OnCreatePackage(packageTemplate);
                    switch (packageTemplate.PackageType)
                    {
                        case PackageType.Exe:
                            packages.Add(new Core.ExePackage(packageTemplate.Package, packageTemplate.DisplayName,
                                packageTemplate.CurrentState,
                                packageTemplate.BundleVersion,
                                packageTemplate.InstalledVersion,
                                !packageTemplate.Permanent, packageTemplate.IsAlwaysRequired,
                                packageTemplate.FileName, packageTemplate.IsEmbedded, packageTemplate.DownloadUrl,
                                packageTemplate.InstallCondition));
                            break;
                        case PackageType.Msi:
                            // Unlike Exe packages, MSI packages also carry their feature tree,
                            // converted recursively from the root features attached by
                            // AddFeaturesToPackages.
                            packages.Add(new Core.MsiPackage(packageTemplate.Package, packageTemplate.DisplayName,
                                packageTemplate.CurrentState,
                                packageTemplate.BundleVersion,
                                packageTemplate.InstalledVersion,
                                !packageTemplate.Permanent, packageTemplate.IsAlwaysRequired,
                                packageTemplate.FileName, packageTemplate.IsEmbedded, packageTemplate.DownloadUrl,
                                packageTemplate.InstallCondition,
                                GetProductionFeatures(packageTemplate.Features)));
                            break;
                    }
                }
            }
            return packages;
        }

        /// <summary>
        /// Recursive and depth-first. OnCreateFeature is called for a parent before its children,
        /// and an empty list gives an empty result, which ends the recursion.
        /// </summary>
        private System.Collections.Generic.List<Core.Feature> GetProductionFeatures(
            System.Collections.Generic.IList<FeatureTemplate> featureTemplates)
        {
            var features = new System.Collections.Generic.List<Core.Feature>();
            
            foreach (var featureTemplate in featureTemplates)
            {
                OnCreateFeature(featureTemplate);
                features.Add(new Core.Feature(featureTemplate.Feature, featureTemplate.Title,
                    featureTemplate.CurrentState,
                    featureTemplate.BundleVersion,
                    featureTemplate.InstalledVersion,
                    featureTemplate.IsAlwaysRequired, featureTemplate.Standalone,
                    GetProductionFeatures(featureTemplate.Features)));
            }
            return features;
        }

        private Core.RelatedBundleInfo CreateRelatedBundleInfo(RelatedBundleDetector detector,
            SetupVersion bundleVersion)
        {
            // When no related bundle was detected, the bundle gets null as its RelatedBundle.
            if (detector == null || !detector.Detected)
            {
                return null;
            }

            var relatedBundleOperation = RelatedBundleOperation.NoneOrUnknown;
            // Example: with AllowSameVersionUpgrades set, this bundle at 2.0.0 and a detected
            // Upgrade bundle at 2.0.0 with NoneOrUnknown, the operation becomes Install. If any
            // condition fails, the detector's own operation is kept.
            if (AllowSameVersionUpgrades
                && bundleVersion == detector.Version
                && detector.RelationType == Core.BundleRelationType.Upgrade
                && detector.Operation == RelatedBundleOperation.NoneOrUnknown)
            {
                relatedBundleOperation = RelatedBundleOperation.Install;
            }
            else
            {
                relatedBundleOperation = detector.Operation;
            }

            return new Core.RelatedBundleInfo(detector.ProductCode, detector.Version, detector.Tag,
                detector.RelationType, relatedBundleOperation);
        }

        /// <summary>
        /// Maps the launch action to bundle.Action. An Install launch is refined further:
        /// same-version upgrade gives Reinstall, a resume from Add/Remove Programs gives Modify,
        /// and anything else gives Install.
        /// </summary>
        private void SetInstallAction(BurnContext context, T bundle)
        {
            var relatedBundle = bundle.RelatedBundle;
            var launchAction = _context.BA.Command.Action;

            switch (launchAction)
            {
                case Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction.Install:
                    // Checked first, so a same-version upgrade gives Reinstall even when the
                    // launch is also an ARP resume.
                    if (relatedBundle != null
                        && relatedBundle.RelationType == Core.BundleRelationType.Upgrade
                        && relatedBundle.Operation == RelatedBundleOperation.Install
                    )
                    {
                        bundle.Action = Core.InstallAction.Reinstall;
                    }
                    else if (_context.BA.Command.Resume ==
                             Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ResumeType.Arp)
                    {
                        bundle.Action = Core.InstallAction.Modify;
                    }
                    else
                    {
                        bundle.Action = Core.InstallAction.Install;
                    }

                    break;
                case Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction.Uninstall:
                case Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction.Modify:
                case Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction.Repair:
                    // These three actions map one-to-one through the ToInstallAction extension.
                    bundle.Action = launchAction.ToInstallAction();
                    break;                
                default:
                    // Any other launch action throws here. This happens before GetBundle caches
                    // the bundle, so later calls start over.
                    throw new EnumTypeNotSupportedException(_context.BA.Command.Action.ToString());
            }
        }
    }
}
