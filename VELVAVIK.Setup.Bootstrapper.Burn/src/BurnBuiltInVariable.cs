/*
 * Lists the variables the Burn engine defines itself. The member names carry meaning as text:
 * string concatenation uses the name, so BurnInfoService builds "WixBundleLog_" plus a package id
 * from WixBundleLog + "_". The members have no explicit values, so their integers follow
 * declaration order, and reordering or inserting members changes them.
 */
namespace VELVAVIK.Setup.Bootstrapper.Burn
{
    public enum BurnBuiltInVariable
    {
        AdminToolsFolder,
        AppDataFolder,
        CommonAppDataFolder,
        CommonFilesFolder,
        CommonFiles64Folder,
        CommonFiles6432Folder,
        CompatibilityMode,
        ComputerName,
        Date,
        DesktopFolder,
        FavoritesFolder,
        FontsFolder,
        InstallerName,
        InstallerVersion,
        LocalAppDataFolder,
        LogonUser,
        MyPicturesFolder,
        NTProductType,
        NTSuiteBackOffice,
        NTSuiteDataCenter,
        NTSuiteEnterprise,
        NTSuitePersonal,
        NTSuiteSmallBusiness,
        NTSuiteSmallBusinessRestricted,
        NTSuiteWebServer,
        PersonalFolder,
        ProcessorArchitecture,
        Privileged,
        ProgramFilesFolder,
        ProgramFiles64Folder,
        ProgramFiles6432Folder,
        ProgramMenuFolder,
        RebootPending,
        SendToFolder,
        ServicePackLevel,
        StartMenuFolder,
        StartupFolder,
        SystemFolder,
        SystemLanguageID,
        TempFolder,
        TemplateFolder,
        TerminalServer,
        UserLanguageID,
        VersionMsi,
        VersionNT,
        VersionNT64,
        WindowsFolder,
        WindowsVolume,
        WixBundleAction,
        WixBundleDirectoryLayout,
        WixBundleElevated,
        WixBundleExecutePackageCacheFolder,
        WixBundleForcedRestartPackage,
        WixBundleInstalled,
        WixBundleLastUsedSource,
        /// <summary>
        /// This name, joined with "_" and a package id, is the key for that package's log file
        /// path.
        /// </summary>
        WixBundleLog,
        WixBundleName,
        WixBundleManufacturer,
        WixBundleOriginalSource,
        WixBundleOriginalSourceFolder,
        WixBundleSourceProcessPath,
        WixBundleSourceProcessFolder,
        WixBundleProviderKey,
        WixBundleTag,
        WixBundleUILevel,
        WixBundleVersion
    }
}
