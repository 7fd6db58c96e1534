using System;
using Microsoft.Win32;
using VELVAVIK.Setup.Sql.WPF.Helper;

namespace VELVAVIK.Setup.Sql.WPF.Enum
{
    /// <summary>
    /// Reads the Windows version and product type from the registry. The registry gives the real
    /// version, unlike Environment.OSVersion, which reports 6.2.9200 to a process without a
    /// Windows 10 manifest.
    /// </summary>
    public static class WindowsOSHelper
    {
        private const string CURRENT_VERSION_KEY = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";
        private const string PRODUCT_OPTIONS_KEY = @"SYSTEM\CurrentControlSet\Control\ProductOptions";

        /// <summary>
        /// ProductType "WinNT" is a workstation, "LanmanNT" a domain controller and "ServerNT" any
        /// other server.
        /// </summary>
        public static OSProductType GetOSProductType()
        {
            using (RegistryKey localMachine = RegistryHelper.OpenLocalMachine())
            using (RegistryKey key = localMachine.OpenSubKey(PRODUCT_OPTIONS_KEY))
            {
                string productType = key?.GetValue("ProductType") as string;
                switch (productType)
                {
                    case "WinNT":
                        return OSProductType.Workstation;
                    case "LanmanNT":
                        return OSProductType.Server_DomainController;
                    case "ServerNT":
                        return OSProductType.Server;
                    default:
                        throw new NotSupportedException($"Der Produkttyp des Betriebssystems '{productType}' ist unbekannt.");
                }
            }
        }

        /// <summary>
        /// Windows 10 and later keep the version in CurrentMajorVersionNumber and
        /// CurrentMinorVersionNumber; older versions only in the string CurrentVersion ("6.3").
        /// </summary>
        public static Version GetOSVersion()
        {
            using (RegistryKey localMachine = RegistryHelper.OpenLocalMachine())
            using (RegistryKey key = localMachine.OpenSubKey(CURRENT_VERSION_KEY))
            {
                int build = int.Parse((string)key.GetValue("CurrentBuildNumber"));
                object major = key.GetValue("CurrentMajorVersionNumber");
                if (major != null)
                {
                    return new Version((int)major, (int)key.GetValue("CurrentMinorVersionNumber"), build);
                }

                Version version = Version.Parse((string)key.GetValue("CurrentVersion"));
                return new Version(version.Major, version.Minor, build);
            }
        }

        /// <summary>
        /// The edition id, e.g. "ServerStandard", or "ServerSolution" for the Essentials editions.
        /// </summary>
        public static string GetEditionId()
        {
            using (RegistryKey localMachine = RegistryHelper.OpenLocalMachine())
            using (RegistryKey key = localMachine.OpenSubKey(CURRENT_VERSION_KEY))
            {
                return key.GetValue("EditionID") as string;
            }
        }
    }
}
