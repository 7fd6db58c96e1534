/*
 * Translates an engine FeatureAction into the core ExecutionAction.
 */
using VELVAVIK.Setup.Bootstrapper.Core;

namespace VELVAVIK.Setup.Bootstrapper.Burn
{
    public static class FeatureActionExtension
    {
        public static ExecutionAction ToExecutionAction(this Microsoft.Tools.WindowsInstallerXml.Bootstrapper.FeatureAction value)
        {
            switch (value)
            {
                case Microsoft.Tools.WindowsInstallerXml.Bootstrapper.FeatureAction.None:
                    return ExecutionAction.None;
                case Microsoft.Tools.WindowsInstallerXml.Bootstrapper.FeatureAction.AddLocal:
                    return ExecutionAction.AddLocal;
                case Microsoft.Tools.WindowsInstallerXml.Bootstrapper.FeatureAction.Reinstall:
                    return ExecutionAction.Reinstall;
                // Remove becomes Uninstall; the other three cases keep their names.
                case Microsoft.Tools.WindowsInstallerXml.Bootstrapper.FeatureAction.Remove:
                    return ExecutionAction.Uninstall;
                // Any other FeatureAction member throws EnumTypeNotSupportedException carrying the
                // member name, so callers must handle that exception for actions outside these
                // four.
                default:
                    throw new EnumTypeNotSupportedException(value.ToString());
            }
        }
    }
}
