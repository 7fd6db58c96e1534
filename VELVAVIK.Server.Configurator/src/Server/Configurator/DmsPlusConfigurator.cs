/*
 * Finds the SQL Server instances on this machine and reports, for each one, which features are in
 * place: FILESTREAM, full-text search, load_os_resources, the DOCX and PDF iFilters and login. It
 * also installs or switches on the features that are missing. GetSqlServerInstancesAsync pairs
 * each local instance with a service found by name, whose INI files name a server and database;
 * services whose INI could not be resolved are returned separately. The Install and Activate
 * methods take a SqlServerInstance from that scan, run server-wide changes against master, and end
 * by restarting the instance's service. Setup packages come from fixed readonly catalogs, filtered
 * by OS bitness, and for SQL Server also by language and major version. The class keeps no mutable
 * state, because all I/O goes through the static helpers.
 */
using System.Collections.Immutable;
using System.Globalization;
using VELVAVIK.Server.Configurator.Helpers;
using VELVAVIK.Server.Configurator.Models;
using static VELVAVIK.Server.Configurator.Models.IniConfiguration;
using static VELVAVIK.Server.Configurator.Helpers.DownloadHelper;
using static VELVAVIK.Server.Configurator.Helpers.InstallHelper;
using static VELVAVIK.Server.Configurator.Helpers.IniHelper;
using static VELVAVIK.Server.Configurator.Helpers.RegistryHelper;
using static VELVAVIK.Server.Configurator.Helpers.SqlHelper;
using static VELVAVIK.Server.Configurator.Helpers.SystemHelper;
using static VELVAVIK.Server.Configurator.Helpers.WmiHelper;

namespace VELVAVIK.Server.Configurator
{
    public class DmsPlusConfigurator
    {
        /// <summary>
        /// Serves two roles: it is compared with instance names to decide whether a server name
        /// needs a backslash part, and with the configured service name, because the default
        /// instance's service keeps this name while named instances get a prefix.
        /// </summary>
        private const string DEFAULT_INSTANCE_NAME = "MSSQLSERVER";
        /// <summary>
        /// Server-wide reads and changes connect to this database, so they work even when no
        /// application database is known.
        /// </summary>
        private const string MASTER_DATABASE = "master";
        private const string OFFICE_IFILTER_DISPLAY_NAME = "Microsoft Filter Pack 2.0";
        private const string ADOBE_IFILTER_DISPLAY_NAME = "Adobe PDF iFilter 11 for 64-bit platforms";
        private const string PROPERTY_EDITION_ID = "EditionId";
        private const string PROPERTY_FILESTREAM_EFFECTIVE_LEVEL = "FilestreamEffectiveLevel";
        private const string PROPERTY_IS_FULL_TEXT_INSTALLED = "IsFullTextInstalled";
        private const string PROPERTY_LOAD_OS_RESOURCES = "load_os_resources";
        private const string PROPERTY_LOAD_OS_RESOURCES_ENABLED_VALUE = "1";
        private const string PROPERTY_PRODUCT_VERSION = "ProductVersion";
        private const string CONFIGURATION_FUNCTION_SERVICENAME = "SERVICENAME";
        private const string DOCUMENT_TYPE_DOCX = "docx";
        private const string DOCUMENT_TYPE_PDF = "pdf";

        /// <summary>
        /// SQL Server setup catalog; InstallFullTextSearchAsync picks one entry by matching
        /// language, major version and bitness, so each such combination must appear at most once
        /// or SingleOrDefault throws.
        /// </summary>
        private readonly ImmutableList<SetupFile> _sqlServerExpressSetupFiles;

        /// <summary>
        /// Holds base installers and service packs for both bitnesses; entries use the invariant
        /// culture because the Office filter install never filters by language.
        /// </summary>
        private readonly ImmutableList<SetupFile> _officeIFilterSetupFiles;

        /// <summary>
        /// Holds only a 64-bit entry, so lookups filtered to a 32-bit OS find nothing.
        /// </summary>
        private readonly ImmutableList<SetupFile> _adobeIFilterSetupFiles;

        /// <summary>
        /// After installation this folder is put on the system PATH; IsLatestAdobeIFilterInstalled
        /// treats the filter as installed only if the folder is present there.
        /// </summary>
        private readonly string _adobeIFilterInstallBinFolder
            = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),
                "Adobe", "Adobe PDF iFilter 11 for 64-bit platforms", "bin");

        /// <summary>
        /// Id is passed to the Windows feature installer, Name to the optional-feature check; which
        /// tuple applies depends on the OS major version (see GetWebClientFeature).
        /// </summary>
        private readonly (string Id, string Name) _featureDesktopExperience = ("Desktop-Experience", "DesktopExperience");

        private readonly (string Id, string Name) _featureWebDAVRedirector = ("WebDAV-Redirector", "WebDAV-Redirector");

        /// <summary>
        /// Compared by LCID in InstanceLanguageEqualsRegionalFormat, and by Equals when picking a
        /// SQL Server setup.
        /// </summary>
        private readonly CultureInfo _languageDeDE = CultureInfo.GetCultureInfo("de-DE");

        private readonly CultureInfo _languageEnUS = CultureInfo.GetCultureInfo("en-US");

        private readonly CultureInfo _languageInvariant = CultureInfo.InvariantCulture;

        public DmsPlusConfigurator()
        {
            _sqlServerExpressSetupFiles = ImmutableList.Create(
                new SetupFile(new(11, 0, 6020, 0), _languageDeDE, false, false, "https://download.microsoft.com/download/9/6/8/968C6B36-CB39-479D-B1F6-23380DCC7156/GER/x86/SQLEXPRADV_x86_DEU.exe"),
                new SetupFile(new(11, 0, 6020, 0), _languageDeDE, true, false, "https://download.microsoft.com/download/9/6/8/968C6B36-CB39-479D-B1F6-23380DCC7156/GER/x64/SQLEXPRADV_x64_DEU.exe"),
                new SetupFile(new(11, 0, 6020, 0), _languageEnUS, false, false, "https://download.microsoft.com/download/F/6/7/F673709C-D371-4A64-8BF9-C1DD73F60990/ENU/x86/SQLEXPRADV_x86_ENU.exe"),
                new SetupFile(new(11, 0, 6020, 0), _languageEnUS, true, false, "https://download.microsoft.com/download/F/6/7/F673709C-D371-4A64-8BF9-C1DD73F60990/ENU/x64/SQLEXPRADV_x64_ENU.exe"),
                new SetupFile(new(12, 0, 2000, 8), _languageDeDE, false, false, "https://download.microsoft.com/download/9/9/B/99BB8518-C818-42EF-A9AA-1A06E4AC1DC6/ExpressAdv%2032BIT/SQLEXPRADV_x86_DEU.exe"),
                new SetupFile(new(12, 0, 2000, 8), _languageDeDE, true, false, "https://download.microsoft.com/download/9/9/B/99BB8518-C818-42EF-A9AA-1A06E4AC1DC6/ExpressAdv%2064BIT/SQLEXPRADV_x64_DEU.exe"),
                new SetupFile(new(12, 0, 2000, 8), _languageEnUS, false, false, "https://download.microsoft.com/download/E/A/E/EAE6F7FC-767A-4038-A954-49B8B05D04EB/ExpressAdv%2032BIT/SQLEXPRADV_x86_ENU.exe"),
                new SetupFile(new(12, 0, 2000, 8), _languageEnUS, true, false, "https://download.microsoft.com/download/E/A/E/EAE6F7FC-767A-4038-A954-49B8B05D04EB/ExpressAdv%2064BIT/SQLEXPRADV_x64_ENU.exe"),
                new SetupFile(new(13, 2, 5026, 0), _languageDeDE, true, false, "https://download.microsoft.com/download/4/1/A/41AD6EDE-9794-44E3-B3D5-A1AF62CD7A6F/sql16_sp2_dlc/de-de/SQLEXPRADV_x64_DEU.exe"),
                new SetupFile(new(13, 2, 5026, 0), _languageEnUS, true, false, "https://download.microsoft.com/download/4/1/A/41AD6EDE-9794-44E3-B3D5-A1AF62CD7A6F/sql16_sp2_dlc/en-us/SQLEXPRADV_x64_ENU.exe"),
                new SetupFile(new(14, 0, 1000, 169), _languageDeDE, true, false, "https://download.microsoft.com/download/B/C/1/BC1933D9-9F9B-4453-A65F-F474E7EA1AE8/SQLEXPRADV_x64_DEU.exe"),
                new SetupFile(new(14, 0, 1000, 169), _languageEnUS, true, false, "https://download.microsoft.com/download/E/F/2/EF23C21D-7860-4F05-88CE-39AA114B014B/SQLEXPRADV_x64_ENU.exe"),
                new SetupFile(new(15, 0, 2000, 5), _languageDeDE, true, false, "https://download.microsoft.com/download/0/8/d/08dfbb6c-d82c-4ee3-986c-96f138f8e8ae/SQLEXPRADV_x64_DEU.exe"),
                new SetupFile(new(15, 0, 2000, 5), _languageEnUS, true, false, "https://download.microsoft.com/download/8/4/c/84c6c430-e0f5-476d-bf43-eaaa222a72e0/SQLEXPRADV_x64_ENU.exe"),
                new SetupFile(new(16, 0, 1000, 6), _languageDeDE, true, false, "https://download.microsoft.com/download/6/d/f/6df2ef5b-235c-4b38-89cb-d3d98797dbfc/SQLEXPRADV_x64_DEU.exe"),
                new SetupFile(new(16, 0, 1000, 6), _languageEnUS, true, false, "https://download.microsoft.com/download/3/8/d/38de7036-2433-4207-8eae-06e247e17b25/SQLEXPRADV_x64_ENU.exe"));

            _officeIFilterSetupFiles = ImmutableList.Create(
                new SetupFile(new(14, 0, 4763, 1000), _languageInvariant, false, false, "https://download.microsoft.com/download/0/A/2/0A28BBFA-CBFA-4C03-A739-30CCA5E21659/FilterPack32bit.exe"),
                new SetupFile(new(14, 0, 4763, 1000), _languageInvariant, true, false, "https://download.microsoft.com/download/0/A/2/0A28BBFA-CBFA-4C03-A739-30CCA5E21659/FilterPack64bit.exe"),
                new SetupFile(new(14, 0, 7015, 1000), _languageInvariant, false, true, "https://download.microsoft.com/download/8/D/1/8D11A51C-667B-49D9-BDCD-0E93D3F1BE3B/filterpacksp2010-kb2687447-fullfile-x86-en-us.exe"),
                new SetupFile(new(14, 0, 7015, 1000), _languageInvariant, true, true, "https://download.microsoft.com/download/D/C/A/DCA32A51-6954-4814-8838-422BD3F508F8/filterpacksp2010-kb2687447-fullfile-x64-en-us.exe"));

            _adobeIFilterSetupFiles = ImmutableList.Create(
                new SetupFile(new(11, 0), _languageInvariant, true, false, "https://setups.vendor.example/setups/PDFFilter64Setup.msi")
            );
        }

        public async Task<(IEnumerable<SqlServerInstance> SqlServerInstances, IEnumerable<VELVAVIKServiceInstance> VelvavikServices)> GetSqlServerInstancesAsync()
        {
            // Grown with Add, which returns a new list each time, so the result must be
            // reassigned.
            ImmutableList<SqlServerInstance> sqlServerInstances = ImmutableList.Create<SqlServerInstance>();

            IEnumerable<(string InstanceName, bool X64, CultureInfo Language)> localInstances = GetLocalSqlServerInstances();

            // Read once before the loop; the same materialized list is searched per instance and
            // filtered again for the return value.
            IEnumerable<VELVAVIKServiceInstance> velvavikServices = GetVELVAVIKServiceInstances();

            foreach ((string InstanceName, bool X64, CultureInfo Language) localInstance in localInstances)
            {
                // Example: on machine HOST1 the default instance gives "HOST1" and instance
                // SQLEXPRESS gives "HOST1\SQLEXPRESS".
                string serverName = localInstance.InstanceName == DEFAULT_INSTANCE_NAME
                    ? Environment.MachineName
                    : Environment.MachineName + "\\" + localInstance.InstanceName;

                // Matches a service to this instance by the instance part of its configured host,
                // the text after the backslash; a host without one names the default instance.
                // Only services whose INI resolved to a DbIniConfiguration take part.
                VELVAVIKServiceInstance? velvavikService = velvavikServices.FirstOrDefault(svc => svc.DbIniConfiguration is DbIniConfiguration dbIni
                    && (dbIni.Server.Split('\\', 2).ElementAtOrDefault(1) ?? DEFAULT_INSTANCE_NAME).Equals(localInstance.InstanceName, StringComparison.OrdinalIgnoreCase));

                // All server-level queries below use master; only the FILESTREAM column check uses
                // the application database.
                DbSettings masterDbSettings = new DbSettings(serverName, MASTER_DATABASE);
                // The database name is taken from the matching service's INI; if there is none,
                // the instance is searched for one. If both fail it is empty, and the instance is
                // then reported as not hosting the database.
                string database = (velvavikService?.DbIniConfiguration as DbIniConfiguration)?.Database
                    ?? await FindVELVAVIKDatabaseOnInstanceAsync(masterDbSettings) ?? string.Empty;
                DbSettings dbSettings = masterDbSettings.WithDatabase(database);

                SqlServerEdition sqlServerEdition = await ReadServerPropertyAsync<SqlServerEdition>(masterDbSettings, PROPERTY_EDITION_ID);
                bool isCurrentUserSysadmin = await IsCurrentUserSysadminAsync(masterDbSettings);
                FilestreamAccessLevel filestreamEffectiveLevel = await ReadServerPropertyAsync<FilestreamAccessLevel>(masterDbSettings, PROPERTY_FILESTREAM_EFFECTIVE_LEVEL);

                bool isFullTextInstalled = await ReadServerPropertyAsync<bool>(masterDbSettings, PROPERTY_IS_FULL_TEXT_INSTALLED);
                // Short-circuits in a chain: load_os_resources is only queried when full-text
                // search is installed, and the iFilter registrations only when load_os_resources
                // equals "1". Otherwise those flags stay false without a query.
                bool isLoadOSResourcesActivated = isFullTextInstalled &&
                    await ReadFullTextServicePropertyAsync(masterDbSettings, PROPERTY_LOAD_OS_RESOURCES) == PROPERTY_LOAD_OS_RESOURCES_ENABLED_VALUE;
                bool isOfficeIFilterRegistered = isLoadOSResourcesActivated &&
                    await IsFullTextDocumentTypeRegisteredAsync(masterDbSettings, DOCUMENT_TYPE_DOCX);
                bool isAdobeIFilterRegistered = isLoadOSResourcesActivated &&
                    await IsFullTextDocumentTypeRegisteredAsync(masterDbSettings, DOCUMENT_TYPE_PDF);

                bool isLoginEnabled = await IsLoginEnabledAsync(masterDbSettings);
                string version = await ReadServerPropertyAsync<string>(masterDbSettings, PROPERTY_PRODUCT_VERSION);
                string serviceName = await ReadConfigurationValueAsync<string>(masterDbSettings, CONFIGURATION_FUNCTION_SERVICENAME);
                // Skipped for an empty database name, so no connection to an unnamed database is
                // tried.
                bool hostsDatabaseWithFilestreamColumn = !string.IsNullOrEmpty(dbSettings.Database) &&
                    await DatabaseContainsFilestreamColumnAsync(dbSettings);

                // Is64Bit is true only when both the OS and the instance are 64-bit. The service
                // name is rebuilt from the configured SERVICENAME, so "SQLEXPRESS" becomes
                // "MSSQL$SQLEXPRESS" while the default instance keeps its plain name;
                // RestartServiceAsync later uses this value.
                sqlServerInstances = sqlServerInstances.Add(new SqlServerInstance(
                    localInstance.InstanceName, sqlServerEdition, filestreamEffectiveLevel, !string.IsNullOrEmpty(dbSettings.Database), false,
                    isCurrentUserSysadmin, isFullTextInstalled, isLoadOSResourcesActivated, isOfficeIFilterRegistered, isAdobeIFilterRegistered,
                    isLoginEnabled, Environment.Is64BitOperatingSystem && localInstance.X64, localInstance.Language, new VELVAVIKInstallationInfo(dbSettings,
                    velvavikService?.VelvavikWinDirectory ?? string.Empty, hostsDatabaseWithFilestreamColumn), serverName,
                    serviceName == DEFAULT_INSTANCE_NAME ? DEFAULT_INSTANCE_NAME : "MSSQL$" + serviceName, version));
            }

            // Returns only the services whose INI did not resolve to a DbIniConfiguration, such as
            // missing config.ini, DataDir or database INI, so the caller can report them; resolved
            // services are already attached to their instances.
            return (sqlServerInstances, velvavikServices.Where(svc => !(svc.DbIniConfiguration is DbIniConfiguration)).ToImmutableList());
        }

        /// <summary>
        /// The order is: FILESTREAM is first set through the instance helper, then through SQL on
        /// master, and only then is the service restarted, so the restart follows both changes.
        /// </summary>
        public async Task ActivateFilestreamAsync(SqlServerInstance sqlServerInstance)
        {
            DbSettings masterDbSettings = new DbSettings(sqlServerInstance.ServerName, MASTER_DATABASE);

            EnableSqlServerFilestream(sqlServerInstance, FilestreamAccessLevel.RemoteFullAccessEnabled);

            await EnableFilestreamAsync(masterDbSettings, FilestreamAccessLevel.RemoteFullAccessEnabled);

            await RestartServiceAsync(sqlServerInstance.ServiceName);
        }

        public async Task InstallFullTextSearchAsync(SqlServerInstance sqlServerInstance, IProgress<int> downloadProgress,
            IProgress<bool> installationProgress)
        {
            // Example: an instance with en-US language, major version 15 and 64-bit selects the
            // single entry for that combination; the minor and build numbers are not compared.
            string setupDownloadLink = _sqlServerExpressSetupFiles.SingleOrDefault(setup =>
                setup.Language.Equals(sqlServerInstance.Language) && setup.Version.Major == sqlServerInstance.Version.Major &&
                setup.Is64Bit == sqlServerInstance.Is64Bit)!.DownloadLink;

            // Download progress goes to the int reporter; installationProgress is set true only
            // around the feature install itself.
            string setupFile = await DownloadFileAsync(setupDownloadLink, downloadProgress, default);
            installationProgress.Report(true);
            await InstallSqlServerFullTextFeatureAsync(setupFile, sqlServerInstance.InstanceName);
            installationProgress.Report(false);
        }

        /// <summary>
        /// Writes load_os_resources = 1 as a full-text service property on master, then restarts
        /// the instance's service; installationProgress stays true for both steps.
        /// </summary>
        public async Task ActivateLoadOSResourcesAsync(SqlServerInstance sqlServerInstance, IProgress<bool> installationProgress)
        {
            installationProgress.Report(true);

            await ChangeFullTextServicePropertyAsync(new DbSettings(sqlServerInstance.ServerName, MASTER_DATABASE),
                PROPERTY_LOAD_OS_RESOURCES, PROPERTY_LOAD_OS_RESOURCES_ENABLED_VALUE);

            await RestartServiceAsync(sqlServerInstance.ServiceName);

            installationProgress.Report(false);
        }

        public async Task UpdateDatabaseAsync(SqlServerInstance sqlServerInstance)
        {
            // Runs only when the scan found the database and a service directory; DbInit.exe is
            // taken from that directory and given the stored server and database names, otherwise
            // nothing happens.
            if (sqlServerInstance.HostsVELVAVIKDatabase && !string.IsNullOrEmpty(sqlServerInstance.VELVAVIKInstallationInfo?.VelvavikWinDirectory))
            {
                await UpdateVELVAVIKDatabase(Path.Combine(sqlServerInstance.VELVAVIKInstallationInfo.VelvavikWinDirectory, "DbInit.exe"),
                    sqlServerInstance.VELVAVIKInstallationInfo.DbSettings.Server, sqlServerInstance.VELVAVIKInstallationInfo.DbSettings.Database);
            }
        }

        public bool IsLatestOfficeIFilterInstalled()
        {
            // Uses the highest version for the OS bitness, which is the service pack entry, so a
            // base install alone does not count as the latest.
            SetupFile latestSetup = _officeIFilterSetupFiles.Where(setup => setup.Is64Bit == Environment.Is64BitOperatingSystem)
                .OrderByDescending(setup => setup.Version).FirstOrDefault()!;

            return IsProgramInstalled(OFFICE_IFILTER_DISPLAY_NAME, latestSetup.Version);
        }

        public async Task InstallOfficeIFilterAsync(SqlServerInstance sqlServerInstance, IProgress<int> downloadProgress,
            IProgress<bool> installationProgress)
        {
            // Sorted ascending, so the base installer runs before the service pack that builds on
            // it.
            IOrderedEnumerable<SetupFile> officeIFilterSetups = _officeIFilterSetupFiles.Where(setup => setup.Is64Bit == Environment.Is64BitOperatingSystem)
                .OrderBy(setup => setup.Version);

            // Limits the loop to at most two passes: a first pass, and one more only after an
            // existing install was removed. On the second pass retry is true, so the else branch
            // ends the loop.
            bool retry = false;

            do
            {
                // Reset each pass; it ends up true only if the last setup installed in this pass
                // was a service pack and its install returned true.
                bool servicePackInstalled = false;

                foreach (SetupFile officeIFilterSetup in officeIFilterSetups)
                {
                    if (!IsProgramInstalled(OFFICE_IFILTER_DISPLAY_NAME, officeIFilterSetup.Version))
                    {
                        string setupFile = await DownloadFileAsync(officeIFilterSetup.DownloadLink, downloadProgress, default);

                        downloadProgress.Report(0);
                        installationProgress.Report(true);
                        // A service pack is extracted as .msp and a base setup as .msi from the
                        // downloaded installer before installing.
                        servicePackInstalled = await InstallHelper.InstallOfficeIFilterAsync(
                            await ExtractMSIFromInstaller(setupFile, officeIFilterSetup.IsServicePack ? "*.msp" : "*.msi"),
                            officeIFilterSetup.IsServicePack) && officeIFilterSetup.IsServicePack;
                        installationProgress.Report(false);
                    }
                }

                // When no service pack went in on the first pass, the installed filter pack is
                // found by display name and uninstalled. If that works, the loop runs again so the
                // whole chain is installed fresh.
                if (!servicePackInstalled && !retry)
                {
                    string? previouslyInstalledSetupId = GetInstalledProgramId(OFFICE_IFILTER_DISPLAY_NAME);

                    if (!string.IsNullOrEmpty(previouslyInstalledSetupId) && await UninstallOfficeIFilterAsync(previouslyInstalledSetupId))
                    {
                        retry = true;
                    }
                }
                else
                {
                    retry = false;
                }
            }
            while (retry);

            // The instance is restarted even when nothing was installed.
            installationProgress.Report(true);
            await RestartSQLServerInstanceAsync(sqlServerInstance);
            installationProgress.Report(false);
        }

        public bool IsLatestAdobeIFilterInstalled()
        {
            SetupFile latestSetup = _adobeIFilterSetupFiles.Where(setup => setup.Is64Bit == Environment.Is64BitOperatingSystem)
                .OrderByDescending(setup => setup.Version).FirstOrDefault()!;

            // Both the installed program and the bin folder on the system PATH are required;
            // either one alone reports false.
            return IsProgramInstalled(ADOBE_IFILTER_DISPLAY_NAME, latestSetup.Version) && SystemPathVariableContainsFolder(_adobeIFilterInstallBinFolder);
        }

        public async Task InstallAdobeIFilterAsync(SqlServerInstance sqlServerInstance, IProgress<int> downloadProgress, IProgress<bool> installationProgress)
        {
            IOrderedEnumerable<SetupFile> adobeIFilterSetups = _adobeIFilterSetupFiles.Where(setup => setup.Is64Bit == Environment.Is64BitOperatingSystem)
                .OrderBy(setup => setup.Version);

            // Installs each catalog entry that is not installed at its version, from lowest to
            // highest.
            foreach (SetupFile adobeIFilterSetup in adobeIFilterSetups)
            {
                if (!IsProgramInstalled(ADOBE_IFILTER_DISPLAY_NAME, adobeIFilterSetup.Version))
                {
                    string setupFile = await DownloadFileAsync(adobeIFilterSetup.DownloadLink, downloadProgress, default);

                    downloadProgress.Report(0);
                    installationProgress.Report(true);
                    await InstallHelper.InstallAdobeIFilterAsync(setupFile);
                    installationProgress.Report(false);
                }
            }

            // The PATH entry is added once and not duplicated on reruns; it is checked separately
            // from the install, so it is also repaired when the program is present but the folder
            // is missing.
            if (!SystemPathVariableContainsFolder(_adobeIFilterInstallBinFolder))
            {
                AddFolderToSystemPathVariable(_adobeIFilterInstallBinFolder);
            }

            installationProgress.Report(true);
            await RestartSQLServerInstanceAsync(sqlServerInstance);
            installationProgress.Report(false);
        }

        public bool IsWebClientFeatureInstalled()
        {
            // Client Windows is treated as already having the feature; only a server OS is
            // checked, by the feature's Name.
            return !IsServerOperatingSystem() || IsWin32OptionalFeatureInstalled(GetWebClientFeature().Name);
        }

        public bool IsWebClientServiceInstalled()
        {
            // True when at least one service matches "WebClient".
            return FindServices("WebClient").Any();
        }

        public async Task InstallWebClientFeature(IProgress<bool> installationProgress)
        {
            // Repeats the IsWebClientFeatureInstalled test, so the call does nothing on client
            // Windows or when the feature is already present; the install uses the feature's Id.
            if (IsServerOperatingSystem() && !IsWin32OptionalFeatureInstalled(GetWebClientFeature().Name))
            {
                installationProgress.Report(true);
                await InstallWindowsFeature(GetWebClientFeature().Id);
                installationProgress.Report(false);
            }
        }

        public bool InstanceLanguageEqualsRegionalFormat(SqlServerInstance sqlServerInstance)
        {
            // Only de-DE instances are checked: any other language returns true, and a de-DE
            // instance returns true only when de-DE is the current regional format.
            return sqlServerInstance.Language.LCID != _languageDeDE.LCID ||
                LanguageIsCurrentRegionalFormat(_languageDeDE);
        }

        public void RestartOperatingSystem()
        {
            WmiHelper.RestartOperatingSystem();
        }

        public async Task RestartSQLServerInstanceAsync(SqlServerInstance sqlServerInstance)
        {
            await RestartServiceAsync(sqlServerInstance.ServiceName);
        }

        public void ShowRegionSettingsDialog()
        {
            SystemHelper.ShowRegionSettingsDialog();
        }

        public Uri GetSetupManualUri()
        {
            // The host gets an extra label when the machine is joined to the named domain;
            // otherwise the plain host is used.
            return new Uri(@$"https://{(IsMachineDomainJoined("vendor.example") ? "neu." : string.Empty)}vendor.example/fileadmin/user_upload/vendor/Handbuecher/SETUP.pdf");
        }

        /// <summary>
        /// Gives one of four results: ConfigIniMissing, DataDirNotConfigured when DataDir is empty
        /// or whitespace, DbIniMissing, or a DbIniConfiguration holding the SQL Host and Name
        /// values.
        /// </summary>
        private IniConfiguration GetDbIniConfiguration(string velvavikWinDirectory)
        {
            string configIniPath = Path.Combine(velvavikWinDirectory, "config.ini");

            if (File.Exists(configIniPath))
            {
                string dataDir = GetValue(configIniPath, "General", "DataDir");

                if (string.IsNullOrWhiteSpace(dataDir))
                {
                    return new IniConfiguration.DataDirNotConfigured(configIniPath);
                }

                // A relative DataDir resolves against the service directory; an absolute one is
                // used as it is.
                string velvavikIniPath = Path.Combine(velvavikWinDirectory, dataDir, @"INI\VELVAVIKDb.ini");

                // Example: a service directory C:\Svc with DataDir "Data" looks for
                // C:\Svc\Data\INI\VELVAVIKDb.ini.
                if (File.Exists(velvavikIniPath))
                {
                    string server = GetValue(velvavikIniPath, "SQL", "Host");
                    string database = GetValue(velvavikIniPath, "SQL", "Name");

                    return new IniConfiguration.DbIniConfiguration(server, database);
                }
                else
                {
                    return new IniConfiguration.DbIniMissing(velvavikIniPath);
                }
            }

            return new IniConfiguration.ConfigIniMissing(configIniPath);
        }

        private IEnumerable<VELVAVIKServiceInstance> GetVELVAVIKServiceInstances()
        {
            // The directory of each matching service's executable is used as its working directory
            // for config.ini.
            IEnumerable<(string ServiceName, string VelvavikWinDirectory)> velvavikServices =
                FindServices("VELVAVIK Service")
                .Select(svc => (svc.ServiceName, Path.GetDirectoryName(svc.PathToExecutable))!);

            // Materialized so that each service's INI files are read once; a lazy sequence would
            // re-read them on every search in GetSqlServerInstancesAsync.
            return velvavikServices.Select(v => new VELVAVIKServiceInstance(v.ServiceName, v.VelvavikWinDirectory, GetDbIniConfiguration(v.VelvavikWinDirectory))).ToImmutableList();
        }

        private (string Id, string Name) GetWebClientFeature()
        {
            // Windows with a major version below 10 uses the Desktop-Experience feature, and 10 or
            // above uses WebDAV-Redirector.
            return Environment.OSVersion.Version.Major < 10 ? _featureDesktopExperience : _featureWebDAVRedirector;
        }
    }
}
