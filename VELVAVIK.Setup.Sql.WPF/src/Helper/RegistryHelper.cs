using System;
using Microsoft.Win32;

namespace VELVAVIK.Setup.Sql.WPF.Helper
{
    /// <summary>
    /// Reads the Windows facts the setup checks from the registry. The values are read anew on
    /// every call, so a change made while the setup runs is seen at once.
    /// </summary>
    public static class RegistryHelper
    {
        private const string INTERNATIONAL_KEY = @"Control Panel\International";
        private const string LOCALE_NAME_VALUE = "LocaleName";
        private const string LOCALE_NAME_DE_DE = "de-DE";

        /// <summary>
        /// True when the regional format of the current user (Region settings, "Format") is
        /// German (Germany).
        /// </summary>
        public static bool IsSystemLocale_deDE()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(INTERNATIONAL_KEY))
            {
                string localeName = key?.GetValue(LOCALE_NAME_VALUE) as string;
                return string.Equals(localeName, LOCALE_NAME_DE_DE, StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Opens HKEY_LOCAL_MACHINE in the native view, so a 32-bit setup process on a 64-bit
        /// Windows reads the same values as the operating system.
        /// </summary>
        internal static RegistryKey OpenLocalMachine()
        {
            return RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);
        }
    }
}
