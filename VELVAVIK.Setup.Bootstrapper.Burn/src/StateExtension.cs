/*
 * Maps Burn and Windows Installer state enums onto the core VELVAVIKInstallState through fixed
 * dictionaries. Each source enum has its own table and its own exception for unmapped members.
 * Request and feature states can also be mapped back, by taking the first key whose value matches.
 * Install and package states map one way only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using VELVAVIK.Setup.Bootstrapper.Core;
using FeatureState = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.FeatureState;
using RequestState = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.RequestState;

namespace VELVAVIK.Setup.Bootstrapper.Burn
{
    public static class StateExtension
    {
        #region Fields

        /// <summary>
        /// The values are unique, so the reverse ToBurnRequestState is unambiguous: Repaired
        /// returns Repair, and Unknown returns None.
        /// </summary>
        private static readonly Dictionary<RequestState, VELVAVIKInstallState> _requestStatesMapping = new Dictionary<RequestState, VELVAVIKInstallState>
        {
            {RequestState.Present,  VELVAVIKInstallState.Installed},
            {RequestState.Repair,   VELVAVIKInstallState.Repaired},
            {RequestState.Absent,   VELVAVIKInstallState.NotInstalled},
            {RequestState.None,     VELVAVIKInstallState.Unknown },
        };

        /// <summary>
        /// Only three engine feature states are mapped; any other member throws
        /// FeatureStateNotSupportedException. In the reverse direction, Repaired has no match.
        /// </summary>
        private static readonly Dictionary<FeatureState, VELVAVIKInstallState> _featureStatesMapping = new Dictionary<FeatureState, VELVAVIKInstallState>
        {
            {FeatureState.Local,     VELVAVIKInstallState.Installed},
            {FeatureState.Absent,    VELVAVIKInstallState.NotInstalled},
            {FeatureState.Unknown,   VELVAVIKInstallState.Unknown},
        };

        /// <summary>
        /// Local and Default both map to Installed, so this table cannot be reversed unambiguously,
        /// and only the forward direction is provided.
        /// </summary>
        private static readonly Dictionary<InstallState, VELVAVIKInstallState> _installStatesMapping = new Dictionary<InstallState, VELVAVIKInstallState>
        {
            {InstallState.Local,    VELVAVIKInstallState.Installed},
            {InstallState.Default,  VELVAVIKInstallState.Installed},
            {InstallState.Absent,   VELVAVIKInstallState.NotInstalled},
            {InstallState.Unknown,  VELVAVIKInstallState.Unknown}
        };

        /// <summary>
        /// A cached package is not installed. Obsolete (a newer version is installed) has no core
        /// counterpart and is reported as Unknown.
        /// </summary>
        private static readonly Dictionary<PackageState, VELVAVIKInstallState> _packageStatesMapping = new Dictionary<PackageState, VELVAVIKInstallState>
        {
            {PackageState.Present,      VELVAVIKInstallState.Installed},
            {PackageState.Superseded,   VELVAVIKInstallState.Installed},
            {PackageState.Absent,       VELVAVIKInstallState.NotInstalled},
            {PackageState.Cached,       VELVAVIKInstallState.NotInstalled},
            {PackageState.Obsolete,     VELVAVIKInstallState.Unknown},
            {PackageState.Unknown,      VELVAVIKInstallState.Unknown},
        };
        #endregion

        #region Methods
        /// <summary>
        /// Unmapped package states throw the general EnumTypeNotSupportedException rather than a
        /// state-specific exception.
        /// </summary>
        public static VELVAVIKInstallState ToVELVAVIKInstallState(this PackageState value)
        {
            if (_packageStatesMapping.ContainsKey(value))
            {
                return _packageStatesMapping[value];
            }
            throw new EnumTypeNotSupportedException(value.ToString());
        }

        public static VELVAVIKInstallState ToVELVAVIKInstallState(this RequestState value)
        {
            if (_requestStatesMapping.ContainsKey(value))
            {
                return _requestStatesMapping[value];
            }
            throw new RequestStateNotSupportedException(value.ToString());
        }

        /// <summary>
        /// Example: NotInstalled finds the Absent entry and returns RequestState.Absent. A value
        /// not present in the table throws ArgumentException with an empty message.
        /// </summary>
        public static RequestState ToBurnRequestState(this VELVAVIKInstallState value)
        {
            if (_requestStatesMapping.ContainsValue(value))
            {
                return _requestStatesMapping.First(kvp => kvp.Value == value).Key;
            }
            throw new ArgumentException(string.Empty, nameof(value));
        }

        public static VELVAVIKInstallState ToVELVAVIKInstallState(this FeatureState value)
        {
            if (_featureStatesMapping.ContainsKey(value))
            {
                return _featureStatesMapping[value];
            }
            throw new FeatureStateNotSupportedException(value.ToString());
        }

        /// <summary>
        /// Example: Installed returns Local. Repaired is not a value in the feature table, so it
        /// throws ArgumentException.
        /// </summary>
        public static FeatureState ToBurnFeatureState(this VELVAVIKInstallState value)
        {
            if (_featureStatesMapping.ContainsValue(value))
            {
                return _featureStatesMapping.First(kvp => kvp.Value == value).Key;
            }
            throw new ArgumentException(string.Empty, nameof(value));
        }

        /// <summary>
        /// Windows Installer states outside the table, such as Advertised or Source, throw
        /// InstallStateNotSupportedException.
        /// </summary>
        public static VELVAVIKInstallState ToVELVAVIKInstallState(this InstallState value)
        {
            if (_installStatesMapping.ContainsKey(value))
            {
                return _installStatesMapping[value];
            }
            throw new InstallStateNotSupportedException(value.ToString());
        }
        #endregion
    }
}
