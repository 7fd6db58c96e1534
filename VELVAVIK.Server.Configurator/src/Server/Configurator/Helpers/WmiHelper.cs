/*
 * Reads and changes local Windows and SQL Server settings through WMI: it enables FILESTREAM for a
 * SQL Server instance, checks whether an optional Windows feature is installed, tells server from
 * client operating systems and reboots the machine. Each public method opens its own scope, asks
 * for the provider that matches the OS bitness, connects, runs a WQL query and acts only on the
 * first object returned. String values go through EscapeWql before they are placed in a query. No
 * state is shared between calls, so the methods can be called in any order.
 */
using VELVAVIK.Server.Configurator.Models;
using System;
using System.Linq;
using System.Management;

namespace VELVAVIK.Server.Configurator.Helpers
{
    public static class WmiHelper
    {
        public static void EnableSqlServerFilestream(SqlServerInstance sqlServerInstance, FilestreamAccessLevel filestreamAccessLevel)
        {
            // The namespace follows the major version, e.g. Version.Major 15 gives
            // ComputerManagement15.
            ManagementScope scope = new($@"\\.\ROOT\Microsoft\SqlServer\ComputerManagement{sqlServerInstance.Version.Major}");
            // Selects the 64- or 32-bit WMI provider to match the OS, so a 32-bit process on a
            // 64-bit system still reaches the 64-bit provider.
            scope.Options.Context.Add("__ProviderArchitecture", Environment.Is64BitOperatingSystem ? 64 : 32);
            scope.Connect();

            ObjectQuery query = new(
                "SELECT * " +
                "FROM FilestreamSettings " +
                $"WHERE InstanceName = '{EscapeWql(sqlServerInstance.InstanceName)}'");

            ManagementObject? managementObject = 
                new ManagementObjectSearcher(scope, query)
                    .Get()
                    .OfType<ManagementObject>()
                    .FirstOrDefault();

            // If no settings object matches the instance name, the method returns without changing
            // anything or raising an error.
            if (managementObject is not null)
            {
                var inParams = managementObject.GetMethodParameters("EnableFilestream");
                // The enum value goes through unchanged, e.g. FullAccessEnabled is sent as 2.
                inParams["AccessLevel"] = (int)filestreamAccessLevel;
                inParams["ShareName"] = sqlServerInstance.InstanceName;
                var outParams = managementObject.InvokeMethod("EnableFilestream", inParams, null);

                // A null result counts as success; a nonzero ReturnValue throws. The unboxing cast
                // expects ReturnValue to be boxed as uint and throws InvalidCastException
                // otherwise.
                if (outParams is not null && (uint)outParams.GetPropertyValue("ReturnValue") is var returnValue && returnValue != 0)
                {
                    throw new ManagementException("Filestream-Aktivierung fehlgeschlagen. " +
                        $"ReturnValue: {returnValue}");
                }
            }
        }

        public static bool IsWin32OptionalFeatureInstalled(string featureName)
        {
            // A default scope points to the local root\cimv2 namespace, where Win32 classes live.
            ManagementScope scope = new();
            scope.Options.Context.Add("__ProviderArchitecture", Environment.Is64BitOperatingSystem ? 64 : 32);
            scope.Connect();

            ObjectQuery query = new(
                "SELECT * " +
                "FROM Win32_OptionalFeature " +
                $"WHERE Name = '{EscapeWql(featureName)}'");

            ManagementObject? managementObject =
                new ManagementObjectSearcher(scope, query)
                    .Get()
                    .OfType<ManagementObject>()
                    .FirstOrDefault();

            // Only InstallState 1 (enabled) counts as installed; any other state, or no matching
            // feature, gives false.
            return managementObject is not null && (uint)managementObject.GetPropertyValue("InstallState") == 1;
        }

        public static bool IsServerOperatingSystem()
        {
            ManagementScope scope = new();
            scope.Options.Context.Add("__ProviderArchitecture", Environment.Is64BitOperatingSystem ? 64 : 32);
            scope.Connect();

            ObjectQuery query = new(
                "SELECT * " +
                "FROM Win32_OperatingSystem");

            ManagementObject? managementObject =
                new ManagementObjectSearcher(scope, query)
                    .Get()
                    .OfType<ManagementObject>()
                    .FirstOrDefault();

            // ProductType 1 is a workstation, 2 a domain controller and 3 a server, so both 2 and
            // 3 count as server systems.
            if (managementObject is not null && (uint)managementObject.GetPropertyValue("ProductType") is var productType)
            {
                return productType is 2 or 3;
            }

            return false;
        }

        public static void RestartOperatingSystem()
        {
            // Privileges must be enabled on the scope because Win32Shutdown needs the shutdown
            // privilege.
            ManagementScope scope = new() { Options = { EnablePrivileges = true } };
            scope.Options.Context.Add("__ProviderArchitecture", Environment.Is64BitOperatingSystem ? 64 : 32);
            scope.Connect();

            ObjectQuery query = new(
                "SELECT * " +
                "FROM Win32_OperatingSystem");

            ManagementObject? managementObject =
                new ManagementObjectSearcher(scope, query)
                    .Get()
                    .OfType<ManagementObject>()
                    .FirstOrDefault();

            if (managementObject is not null)
            {
                var inParams = managementObject.GetMethodParameters("Win32Shutdown");
                // Flag 2 requests a reboot rather than a logoff or shutdown.
                inParams["Flags"] = 2;
                inParams["Reserved"] = 0;
                var outParams = managementObject.InvokeMethod("Win32Shutdown", inParams, null);

                if (outParams is not null && (uint)outParams.GetPropertyValue("ReturnValue") is var returnValue && returnValue != 0)
                {
                    throw new ManagementException("Neustart fehlgeschlagen. " +
                        $"ReturnValue: {returnValue}");
                }
            }
        }

        /// <summary>
        /// Backslashes are doubled before quotes are escaped, so the backslashes added for quotes
        /// are not doubled again; O'Brien becomes O\'Brien, and null stays null.
        /// </summary>
        private static string? EscapeWql(string? value)
        {
            return value?.Replace("\\", "\\\\").Replace("'", "\\'");
        }
    }
}
