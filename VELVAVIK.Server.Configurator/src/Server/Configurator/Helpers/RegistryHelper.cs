/*
 * Reads the local machine registry to list SQL Server instances with their language, to check
 * installed programs by their uninstall entries, and to find a service's executable path. On a
 * 64-bit OS each public lookup queries the 64-bit registry view first and then the 32-bit view, so
 * entries from both are seen. On a 32-bit OS only the default local machine hive is read. The
 * public methods choose the views, and the internal and private overloads do the per-hive work and
 * dispose the keys they open.
 */
namespace VELVAVIK.Server.Configurator.Helpers;

using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

[ExcludeFromCodeCoverage]
public static class RegistryHelper
{
    /// <summary>
    /// Returns a lazy sequence, so the hives are opened when enumeration starts and closed when it
    /// ends or is abandoned. X64 tells which view an instance was found in, and its language is
    /// read from that same view.
    /// </summary>
    public static IEnumerable<(string InstanceName, bool X64, CultureInfo? Language)> GetLocalSqlServerInstances()
    {
        if (Environment.Is64BitOperatingSystem)
        {
            using (var hive64 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            {
                foreach (var (instanceName, instancePath) in hive64.GetLocalSqlServerInstances())
                {
                    yield return (instanceName, true, hive64.GetLocalSqlServerLanguage(instancePath));
                }
                // The 32-bit view is opened only after every 64-bit instance has been yielded, so
                // a caller that stops early never touches it.
                using (var hive32 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                {
                    foreach (var (instanceName, instancePath) in hive32.GetLocalSqlServerInstances())
                    {
                        yield return (instanceName, false, hive32.GetLocalSqlServerLanguage(instancePath));
                    }
                }
            }
        }
        else
        {
            foreach (var (instanceName, instancePath) in Registry.LocalMachine.GetLocalSqlServerInstances())
            {
                yield return (instanceName, false, Registry.LocalMachine.GetLocalSqlServerLanguage(instancePath));
            }
        }
    }

    /// <summary>
    /// True if any uninstall entry has exactly this display name and a version at least the given
    /// one. The 32-bit view is searched only when the 64-bit view has no match.
    /// </summary>
    public static bool IsProgramInstalled(string displayName, Version displayVersion)
    {
        if (Environment.Is64BitOperatingSystem)
        {
            using (RegistryKey hive64 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            {
                if (IsProgramInstalled(hive64, displayName, displayVersion))
                {
                    return true;
                }

                using (RegistryKey hive32 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                {
                    return IsProgramInstalled(hive32, displayName, displayVersion);
                }
            }
        }
        else
        {
            return IsProgramInstalled(Registry.LocalMachine, displayName, displayVersion);
        }
    }

    /// <summary>
    /// Returns the uninstall key name of the first entry with this exact display name, preferring
    /// the 64-bit view, or null if no view has one.
    /// </summary>
    public static string? GetInstalledProgramId(string displayName)
    {
        if (Environment.Is64BitOperatingSystem)
        {
            using (RegistryKey hive64 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            {
                if (GetInstalledProgramId(hive64, displayName) is var keyName && keyName is not null)
                {
                    return keyName;
                }

                using (RegistryKey hive32 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                {
                    return GetInstalledProgramId(hive32, displayName);
                }
            }
        }
        else
        {
            return GetInstalledProgramId(Registry.LocalMachine, displayName);
        }
    }

    /// <summary>
    /// Returns null when the service key is missing or ImagePath is not a string value.
    /// </summary>
    public static string? GetWindowsServiceImagePath(string serviceName)
    {
        using (RegistryKey? key = Registry.LocalMachine.OpenSubKey($"SYSTEM\\CurrentControlSet\\Services\\{serviceName}"))
        {
            if (key?.GetValue("ImagePath") is not string value)
            {
                return null;
            }

            // A quoted path is taken up to its closing quote. Otherwise the lazy match takes
            // everything up to the first dot and the non-space run after it, which drops trailing
            // arguments. For example, C:\Svc\a.exe -k x gives C:\Svc\a.exe.
            Match m = Regex.Match(value, @"^(?:""(?<path>[^""]*)""|(?<path>.*?\.\S*))");

            return m is not null && m.Success ? m.Groups["path"].Value : null;
        }
    }

    /// <summary>
    /// Each value under the SQL instance-names key maps an instance name to the subkey name that
    /// GetLocalSqlServerLanguage looks up under Microsoft SQL Server. A hive without that key
    /// yields nothing instead of throwing.
    /// </summary>
    internal static IEnumerable<(string InstanceName, string InstanceValue)> GetLocalSqlServerInstances(this RegistryKey hive)
    {
        using RegistryKey? instancesKey = hive.OpenSubKey("SOFTWARE\\Microsoft\\Microsoft SQL Server\\Instance Names\\SQL");
        if (instancesKey is null)
        {
            yield break;
        }

        foreach (string instanceName in instancesKey.GetValueNames())
        {
            yield return (instanceName, (string)instancesKey.GetValue(instanceName)!);
        }
    }

    /// <summary>
    /// Reads the Language value of the instance's CurrentVersion key as an LCID, so 1033 gives
    /// en-US. A missing key or value gives null.
    /// </summary>
    internal static CultureInfo? GetLocalSqlServerLanguage(this RegistryKey hive, string instancePath)
    {
        using RegistryKey? currentVersionKey = hive.OpenSubKey($"SOFTWARE\\Microsoft\\Microsoft SQL Server\\{instancePath}\\MSSQLServer\\CurrentVersion");
        if (currentVersionKey is null)
        {
            return null;
        }

        int? id = (int?)currentVersionKey.GetValue("Language");
        if (id is null)
        {
            return null;
        }
        return CultureInfo.GetCultureInfo(id.Value);
    }

    /// <summary>
    /// Scans every subkey of Uninstall. Versions are compared as System.Version, so asking for 2.1
    /// accepts an installed 2.1.3 but rejects 2.0.9. An entry with a matching name but no
    /// DisplayVersion is passed over.
    /// </summary>
    private static bool IsProgramInstalled(RegistryKey hive, string name, Version version)
    {
        using RegistryKey? uninstallKey = hive.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall");
        if (uninstallKey is null)
        {
            return false;
        }

        foreach (RegistryKey programKey in uninstallKey.GetSubKeyNames().Select(keyName => uninstallKey.OpenSubKey(keyName)!))
        {
            using RegistryKey openedProgramKey = programKey;
            string? programName = (string?)programKey.GetValue("DisplayName");
            if (programName is not null && programName == name)
            {
                string? programVersion = (string?)programKey.GetValue("DisplayVersion");
                if (programVersion is not null && new Version(programVersion) >= version)
                {
                    return true;
                }
            }
        }

        return false;
    }

    private static string? GetInstalledProgramId(RegistryKey hive, string name)
    {
        using RegistryKey? uninstallKey = hive.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall");
        if (uninstallKey is null)
        {
            return null;
        }

        foreach (RegistryKey programKey in uninstallKey.GetSubKeyNames().Select(keyName => uninstallKey.OpenSubKey(keyName)!))
        {
            using RegistryKey openedProgramKey = programKey;
            string? programName = (string?)programKey.GetValue("DisplayName");
            if (programName is not null && programName == name)
            {
                // RegistryKey.Name holds the full path, so its last backslash-separated segment is
                // the entry's own key name under Uninstall.
                return programKey.Name.Split(Path.DirectorySeparatorChar).LastOrDefault();
            }
        }

        return null;
    }
}
