/*
 * Fills in default request states for each package of a Bundle and each feature of its MSI
 * packages, choosing a rule set from the bundle's Action. SetDefaultStates is the dispatcher, and
 * the per-action methods are public so they can also be called directly. Modify, Reinstall and
 * UpdateReplace all end in the same keep-current-state rule.
 */
using System;
using VELVAVIK.Setup.Bootstrapper.Core.Modules;

namespace VELVAVIK.Setup.Bootstrapper.Core
{
    public class RequestStatesDefaultsService
    {
        #region Properties

        private readonly Bundle _bundle;

        #endregion

        #region Construction

        /// <summary>
        /// Initialisiert eine neue Instanz des <see cref="RequestStatesDefaultsService"/>-Typs.
        /// </summary>
        /// <param name="bundle">Instanz des <see cref="Bundle"/>-Typs, welches die Instanz von <see cref="RequestStatesDefaultsService"/> adressiert.</param>
        public RequestStatesDefaultsService(Bundle bundle)
        {
            _bundle = (bundle ?? throw new ArgumentNullException(nameof(bundle)));
        }

        #endregion

        #region Methods

        public void SetDefaultStates()
        {
            // Any action not listed falls to default and leaves all request states unchanged.
            switch (_bundle.Action)
            {
                case InstallAction.Install:
                    SetDefaultRequestStatesForInstall();
                    break;
                case InstallAction.Modify:
                    SetDefaultRequestStatesForModify();
                    break;
                // Reinstall shares the update path, so it keeps current states rather than
                // requesting every package afresh.
                case InstallAction.Reinstall:
                case InstallAction.UpdateReplace:
                    SetDefaultRequestStatesForUpdateReplace();
                    break;
                case InstallAction.Repair:
                    SetDefaultRequestStatesForRepair();
                    break;
                case InstallAction.Uninstall:
                    SetDefaultRequestStatesForUninstall();
                    break;
                default:
                    break;
            }
        }

        public void SetDefaultRequestStatesForInstall()
        {
            foreach (Package package in _bundle.Packages)
            {
                // Packages that are neither required nor installed are set to Absent, so a fresh
                // install only pulls in mandatory packages, while an installed optional package
                // stays Present.
                if (package.IsAlwaysRequired || package.CurrentState == VELVAVIKInstallState.Present)
                {
                    package.RequestState = VELVAVIKInstallState.Present;
                }
                else
                {
                    package.RequestState = VELVAVIKInstallState.Absent;
                }

                // Feature defaults are applied only to MsiPackage instances; other package types
                // have no features to set here.
                MsiPackage msiPackage = package as MsiPackage;
                if (msiPackage != null)
                {
                    foreach (Feature feature in msiPackage.GetAllFeatures())
                    {
                        if (feature.IsAlwaysRequired || feature.CurrentState == VELVAVIKInstallState.Present)
                        {
                            // A newly required feature becomes required.
                            feature.RequestState = VELVAVIKInstallState.Present;
                        }
                        else
                        {
                            // Unlike packages, optional features keep their current state here
                            // instead of being set to Absent.
                            feature.RequestState = feature.CurrentState;
                        }
                    }
                }
            }
        }
        public void SetDefaultRequestStatesForModify()
        {
            SetRequestStatesToCurrentStates();
        }

        public void SetDefaultRequestStatesForUpdateReplace()
        {
            SetRequestStatesToCurrentStates();
        }

        public void SetDefaultRequestStatesForRepair()
        {
            // Installed packages are marked Repair and all others None, so a repair never installs
            // a missing package. Present features are requested Local and the rest Absent.
            foreach (Package package in _bundle.Packages)
            {
                package.RequestState = package.CurrentState == VELVAVIKInstallState.Present ? VELVAVIKInstallState.Repair : VELVAVIKInstallState.None;

                MsiPackage msiPackage = package as MsiPackage;
                if (msiPackage != null)
                {
                    foreach (Feature feature in msiPackage.GetAllFeatures())
                    {
                        feature.RequestState = feature.CurrentState == VELVAVIKInstallState.Present ? VELVAVIKInstallState.Local : VELVAVIKInstallState.Absent;
                    }
                }
            }
        }

        public void SetDefaultRequestStatesForUninstall()
        {
            // ForceAbsent is called on every package and every MSI feature with no condition, so
            // IsAlwaysRequired is not checked here.
            foreach (Package package in _bundle.Packages)
            {
                package.ForceAbsent();

                MsiPackage msiPackage = package as MsiPackage;
                if (msiPackage != null)
                {
                    foreach (Feature feature in msiPackage.GetAllFeatures())
                    {
                        feature.ForceAbsent();
                    }
                }
            }
        }

        private void SetRequestStatesToCurrentStates()
        {
            foreach (Package package in _bundle.Packages)
            {
                // Always-required packages are requested Present even if not yet installed, so a
                // modify or update adds a newly mandatory package. All others keep CurrentState;
                // for example, Absent stays Absent.
                if (package.IsAlwaysRequired)
                {
                    package.RequestState = VELVAVIKInstallState.Present;
                }
                else
                {
                    package.RequestState = package.CurrentState;
                }

                MsiPackage msiPackage = package as MsiPackage;
                if (msiPackage != null)
                {
                    foreach (Feature feature in msiPackage.GetAllFeatures())
                    {
                        // Features follow the same rule as packages: required ones are forced
                        // Present and the rest mirror CurrentState.
                        if (feature.IsAlwaysRequired)
                        {
                            //  mandatory or new features:
                            feature.RequestState = VELVAVIKInstallState.Present;
                        }
                        else
                        {
                            feature.RequestState = feature.CurrentState;
                        }
                    }
                }
            }
        }

        #endregion
    }
}
