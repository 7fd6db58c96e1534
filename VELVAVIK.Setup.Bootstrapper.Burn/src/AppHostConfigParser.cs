using System.Configuration;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace VELVAVIK.Setup.Bootstrapper.Burn
{
    /// <summary>
    /// Reads the app host section of the application configuration (BootstrapperCore.config when
    /// Burn runs the bootstrapper application), modelled on WiX's wix.bootstrapper/host section.
    /// </summary>
    internal static class AppHostConfigParser
    {
        internal const string SECTION_NAME = "velvavik.bootstrapper/appHost";

        /// <summary>
        /// Throws MissingAttributeException, as WiX does for its host section, when the section is
        /// absent.
        /// </summary>
        internal static AppHostSection GetAppHostSection()
        {
            var section = ConfigurationManager.GetSection(SECTION_NAME) as AppHostSection;
            if (section == null)
            {
                throw new MissingAttributeException();
            }
            return section;
        }
    }

    /// <summary>
    /// &lt;appHost assemblyName="..." /&gt;: the assembly carrying the AppHostAttribute.
    /// </summary>
    public sealed class AppHostSection : ConfigurationSection
    {
        [ConfigurationProperty("assemblyName", IsRequired = true)]
        public string AssemblyName => (string)this["assemblyName"];
    }
}
