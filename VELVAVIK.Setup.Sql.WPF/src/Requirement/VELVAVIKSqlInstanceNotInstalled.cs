using System;
using System.Linq;
using Microsoft.Win32;
using VELVAVIK.Setup.Sql.WPF.Helper;

namespace VELVAVIK.Setup.Sql.WPF.Requirement
{
    /// <summary>
    /// No SQL Server instance named VELVAVIK may exist yet. Every instance is a value name under
    /// "Instance Names\SQL"; 32-bit instances are listed in the 32-bit view of the registry, so
    /// both views are searched.
    /// </summary>
    public class VELVAVIKSqlInstanceNotInstalled : IRequirement
    {
        private const string INSTANCE_NAME = "VELVAVIK";
        private const string INSTANCE_NAMES_KEY = @"SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names\SQL";

        public bool IsFullfilled()
        {
            return !(IsInstanceListed(RegistryView.Registry64) || IsInstanceListed(RegistryView.Registry32));
        }

        private static bool IsInstanceListed(RegistryView view)
        {
            using (RegistryKey localMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
            using (RegistryKey key = localMachine.OpenSubKey(INSTANCE_NAMES_KEY))
            {
                return key != null && key.GetValueNames().Any(n => string.Equals(n, INSTANCE_NAME, StringComparison.OrdinalIgnoreCase));
            }
        }

        public string NotFullfilledText => $"Auf diesem Computer ist bereits eine SQL Server-Instanz mit dem Namen '{INSTANCE_NAME}' installiert.";
    }
}
