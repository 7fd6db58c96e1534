/*
 * Holds a read-only snapshot of one local SQL Server instance. Every value is handed to the
 * constructor and exposed through get-only properties, so nothing changes after creation and newer
 * state needs a new object. Only the version arrives as text and is parsed here; all other values
 * are stored as given.
 */
using System.Globalization;

namespace VELVAVIK.Server.Configurator.Models
{
    /// <summary>
    /// What was found out about one local SQL Server instance.
    /// </summary>
    public class SqlServerInstance
    {
        /// <summary>
        /// Parameters map one to one, in this order, onto the properties of the same name. Nine of
        /// them are bool, so two of them passed in swapped places still compile.
        /// </summary>
        public SqlServerInstance(string instanceName, SqlServerEdition edition, FilestreamAccessLevel filestreamEffectiveLevel,
            bool hostsVELVAVIKDatabase, bool isCluster, bool isCurrentUserSysadmin, bool isFullTextInstalled,
            bool isLoadOSResourcesActivated, bool isOfficeIFilterRegistered, bool isAdobeIFilterRegistered, bool isLoginEnabled,
            bool is64Bit, CultureInfo language, VELVAVIKInstallationInfo velvavikInstallationInfo, string serverName,
            string serviceName, string? version)
        {
            InstanceName = instanceName;
            Edition = edition;
            FilestreamEffectiveLevel = filestreamEffectiveLevel;
            HostsVELVAVIKDatabase = hostsVELVAVIKDatabase;
            IsCluster = isCluster;
            IsCurrentUserSysadmin = isCurrentUserSysadmin;
            IsFullTextInstalled = isFullTextInstalled;
            IsLoadOSResourcesActivated = isLoadOSResourcesActivated;
            IsOfficeIFilterRegistered = isOfficeIFilterRegistered;
            IsAdobeIFilterRegistered = isAdobeIFilterRegistered;
            IsLoginEnabled = isLoginEnabled;
            Is64Bit = is64Bit;
            Language = language;
            VELVAVIKInstallationInfo = velvavikInstallationInfo;
            ServerName = serverName;
            ServiceName = serviceName;
            // The product version text, such as "15.0.2000.5"; null when the instance could not
            // be queried.
            Version = Version.TryParse(version, out Version? parsedVersion) ? parsedVersion : null;
        }

        /// <summary>
        /// The view model matches on this name to select the same instance again after a reload.
        /// </summary>
        public string InstanceName { get; }

        public SqlServerEdition Edition { get; }

        public FilestreamAccessLevel FilestreamEffectiveLevel { get; }

        public bool HostsVELVAVIKDatabase { get; }

        public bool IsCluster { get; }

        public bool IsCurrentUserSysadmin { get; }

        public bool IsFullTextInstalled { get; }

        public bool IsLoadOSResourcesActivated { get; }

        public bool IsOfficeIFilterRegistered { get; }

        public bool IsAdobeIFilterRegistered { get; }

        public bool IsLoginEnabled { get; }

        public bool Is64Bit { get; }

        public CultureInfo Language { get; }

        public VELVAVIKInstallationInfo VELVAVIKInstallationInfo { get; }

        /// <summary>
        /// Machine name, or machine\instance for a named instance.
        /// </summary>
        public string ServerName { get; }

        /// <summary>
        /// Windows service name: MSSQLSERVER or MSSQL$instance.
        /// </summary>
        public string ServiceName { get; }

        /// <summary>
        /// Null both when no version text was given and when the text is not a valid version, so
        /// compare it only after a null check.
        /// </summary>
        public Version? Version { get; }
    }
}
