using System;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace VELVAVIK.Setup.Bootstrapper.Burn
{
    /// <summary>
    /// Hands the bootstrapper application, and through it the engine and the command, to every
    /// service. ExitCode and Restart are what the UI decides; Burn gets them when the host ends.
    /// </summary>
    public class BurnContext
    {
        public BootstrapperApplication BA { get; private set; }

        /// <summary>
        /// Passed to Engine.Quit once the host's startup method has returned.
        /// </summary>
        public BurnExitCode ExitCode { get; set; }

        /// <summary>
        /// Set by the UI when the user agrees to a restart; answered to Burn's ApplyComplete.
        /// </summary>
        public bool Restart { get; set; }

        public BurnContext(BootstrapperApplication ba)
        {
            BA = ba ?? throw new ArgumentNullException(nameof(ba));
        }
    }
}
