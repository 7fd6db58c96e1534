/*
 * Converts between the engine LaunchAction and the core InstallAction by member name rather than
 * by numeric value.
 */
using System;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using VELVAVIK.Setup.Bootstrapper.Core;
using InstallAction = VELVAVIK.Setup.Bootstrapper.Core.InstallAction;

namespace VELVAVIK.Setup.Bootstrapper.Burn
{
    internal static class LaunchActionExtension
    {
        public static InstallAction ToInstallAction(this LaunchAction value)
        {
            // Enum.IsDefined with a string checks for a member of exactly that case-sensitive name
            // in InstallAction. An engine action with no such member throws
            // EnumTypeNotSupportedException.
            if (!Enum.IsDefined(typeof(InstallAction), value.ToString()))
            {
                throw new EnumTypeNotSupportedException(value.ToString());
            }

            // The value is parsed by name. For example, LaunchAction.Install becomes
            // InstallAction.Install even if the two enums number their members differently.
            return (InstallAction)Enum.Parse(typeof(InstallAction), value.ToString());
        }

        /// <summary>
        /// Reinstall is run as an Install. Throws ArgumentException for other core actions with no
        /// engine member of the same name.
        /// </summary>
        public static LaunchAction ToBurnLaunchAction(this InstallAction value)
        {
            if (value == InstallAction.Reinstall)
                return LaunchAction.Install;

            // This checks the name, case-sensitively, against LaunchAction. Reinstall has already
            // returned above, so it never reaches this check.
            if (!Enum.IsDefined(typeof(LaunchAction), value.ToString()))
            {
                throw new ArgumentException(string.Empty, nameof(value));
            }

            if (value == InstallAction.Install)
                return LaunchAction.Install;

            return (LaunchAction)Enum.Parse(typeof(LaunchAction), value.ToString());
        }
    }
}
