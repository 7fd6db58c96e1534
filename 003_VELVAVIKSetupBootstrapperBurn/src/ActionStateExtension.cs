using VELVAVIK.Setup.Bootstrapper.Core;

namespace VELVAVIK.Setup.Bootstrapper.Burn
{
    public static class ActionStateExtension
    {
        /// <summary>
        /// Maps the action the engine planned for a package; every engine action has a core action
        /// of the same name.
        /// </summary>
        public static ExecutionAction ToExecutionAction(this Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ActionState value)
        {
            switch (value)
            {
                case Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ActionState.None:
                    return ExecutionAction.None;
                case Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ActionState.Uninstall:
                    return ExecutionAction.Uninstall;
                case Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ActionState.Install:
                    return ExecutionAction.Install;
                case Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ActionState.AdminInstall:
                    return ExecutionAction.AdminInstall;
                case Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ActionState.Modify:
                    return ExecutionAction.Modify;
                case Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ActionState.Repair:
                    return ExecutionAction.Repair;
                case Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ActionState.MinorUpgrade:
                    return ExecutionAction.MinorUpgrade;
                case Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ActionState.MajorUpgrade:
                    return ExecutionAction.MajorUpgrade;
                case Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ActionState.Patch:
                    return ExecutionAction.Patch;
                default:
                    throw new EnumTypeNotSupportedException(value.ToString());
            }
        }
    }
}
