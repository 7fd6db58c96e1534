using System;
using VELVAVIK.Setup.Bootstrapper.Core;

namespace VELVAVIK.Setup.Bootstrapper.Burn
{
    public static class ActionStateExtension
    {
        /// <summary>
        /// Maps the action the engine planned for a package by member name; every engine action
        /// has a core action of the same name.
        /// </summary>
        public static ExecutionAction ToExecutionAction(this Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ActionState value)
        {
            if (!Enum.IsDefined(typeof(ExecutionAction), value.ToString()))
            {
                throw new EnumTypeNotSupportedException(value.ToString());
            }

            return (ExecutionAction)Enum.Parse(typeof(ExecutionAction), value.ToString());
        }
    }
}
