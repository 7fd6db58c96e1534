using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using System;
using VELVAVIK.Setup.Bootstrapper.Core;

namespace VELVAVIK.Setup.Bootstrapper.Burn
{
    /// <summary>
    /// This service uses the available burn variables in the typical modifiable format e.g. WixBundleSourceDirectory='C:\TempPayloads'
    /// </summary>
    public class BurnPackageService : BurnVariableService
    {
        const string PACKAGE_VARIABLENAME_BUNDLEVERSION_SUFFIX = "_BundleVersion";
        const string PACKAGE_VARIABLENAME_INSTALLEDVERSION_SUFFIX = "_InstalledVersion";
        const string PACKAGE_VARIABLENAME_ISINSTALLED_SUFFIX = "_IsInstalled";

        public BurnPackageService(BurnContext context) : base(context)
        {
        }

        /// <summary>
        /// Get the bundle version of the given package (the value for the variable PackageName + _BundleVersion)
        /// </summary>
        public SetupVersion GetBundleVersion(String packageName)
        {
            string variableName = CreateBundleVersionVariableName(packageName);
            return GetVersion(variableName);
        }

        /// <summary>
        /// Get the installed version of the given package (the value for the variable PackageName + _InstalledVersion)
        /// </summary>
        public SetupVersion GetInstalledVersion(String packageName)
        {
            string variableName = CreateInstalledVersionVariableName(packageName);
            return GetVersion(variableName);
        }

        /// <summary>
        /// Get if the product of the given package is installed.
        /// </summary>
        public bool GetIsInstalled(String packageName)
        {
            string variableName = CreateIsInstalledVariableName(packageName);
            var value = GetValue(variableName);
            // Only the string "1" means installed; an unset variable or any other value reads as
            // not installed.
            return value != null && value.ToString() == "1";
        }

        /// <summary>
        /// Set the bundle version to the given package (the value for the variable PackageName + _BundleVersion)
        /// </summary>
        public void SetBundleVersion(String packageName, SetupVersion version)
        {
            string variableName = CreateBundleVersionVariableName(packageName);
            SetVersion(variableName, version);
        }

        /// <summary>
        /// Set the installed version of the given package (the value for the variable PackageName + _InstalledVersion)
        /// </summary>
        public void SetInstalledVersion(String packageName, SetupVersion version)
        {
            string variableName = CreateInstalledVersionVariableName(packageName);
            SetVersion(variableName, version);
        }

        /// <summary>
        /// Set if the given package is installed by MSI.
        /// </summary>
        public void SetIsInstalled(String packageName, bool value)
        {
            string variableName = CreateIsInstalledVariableName(packageName);
            // Not installed is written as an empty string rather than "0", matching the check that
            // only "1" means installed.
            SetValue(variableName, value ? "1" : "");
        }


        string CreateBundleVersionVariableName(string packageName) => packageName + PACKAGE_VARIABLENAME_BUNDLEVERSION_SUFFIX;
        string CreateInstalledVersionVariableName(string packageName) => packageName + PACKAGE_VARIABLENAME_INSTALLEDVERSION_SUFFIX;
        string CreateIsInstalledVariableName(string packageName) => packageName + PACKAGE_VARIABLENAME_ISINSTALLED_SUFFIX;

        /// <summary>
        /// Returns null when the variable is unset; the engine may hand back either a Version or a
        /// string, and both are accepted.
        /// </summary>
        SetupVersion GetVersion(string variableName)
        {
            object value = GetValue(variableName);
            if(value == null)
            {
                return null;
            }
            if(value is Version)
            {
                return new SetupVersion((Version)value);
            }
            // Any other type is parsed through its string form, so an unparsable value surfaces as
            // whatever the string constructor does.
            return new SetupVersion(value.ToString());
        }

        void SetVersion(string variableName, SetupVersion version)
        {
            SetValue(variableName, version);
        }
    }
}
