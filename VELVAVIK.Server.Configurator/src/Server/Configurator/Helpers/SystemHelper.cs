/*
 * Handles Windows services, the domain lookup, regional settings and the machine-level Path
 * variable. FindServices pairs service names with executable paths read through RegistryHelper.
 * ShowRegionSettingsDialog opens the Control Panel page, and LanguageIsCurrentRegionalFormat can
 * then check the format chosen there.
 */
namespace VELVAVIK.Server.Configurator.Helpers;

using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.DirectoryServices.ActiveDirectory;
using System.Globalization;
using System.Linq;
using System.ServiceProcess;
using System.Threading.Tasks;

public static class SystemHelper
{
    private const string SYSTEM_PATH_VARIABLE_NAME = "Path";

    public static IEnumerable<(string ServiceName, string? PathToExecutable)> FindServices(string searchPattern)
    {
        // Matches the pattern anywhere in the name, ignoring case. The list is built once, so the
        // services are queried a single time. A path is null when the registry has none.
        return ServiceController.GetServices()
            .Where(sc => sc.ServiceName.Contains(searchPattern, StringComparison.OrdinalIgnoreCase))
            .Select(sc => (sc.ServiceName, RegistryHelper.GetWindowsServiceImagePath(sc.ServiceName)))
            .ToImmutableList();
    }

    /// <summary>
    /// Any exception, such as the machine not being in a domain, gives false. A null or blank
    /// specificDomain accepts any domain. Otherwise the domain name must match, ignoring case.
    /// </summary>
    public static bool IsMachineDomainJoined(string? specificDomain = null)
    {
        try
        {
            Domain computerDomain = Domain.GetComputerDomain();

            return string.IsNullOrWhiteSpace(specificDomain) ? true : computerDomain.Name!.Equals(specificDomain, StringComparison.OrdinalIgnoreCase);
        }
        catch
        {
            return false;
        }
    }

    public static bool LanguageIsCurrentRegionalFormat(CultureInfo language)
    {
        // Clears the cached culture data so that a regional format chosen after the process
        // started is seen.
        CultureInfo.CurrentCulture.ClearCachedData();
        return CultureInfo.CurrentCulture.LCID == language.LCID;
    }

    public static async Task RestartServiceAsync(string serviceName)
    {
        using var sc = new ServiceController(serviceName);
        var timeout = TimeSpan.FromSeconds(30);
        // A stopped service cannot be stopped again, so it is only started.
        if (sc.Status != ServiceControllerStatus.Stopped)
        {
            sc.Stop();
        }
        // The waits run on the thread pool so the caller's thread is not blocked. Each wait throws
        // a timeout exception after 30 seconds, and then Start is not reached.
        await Task.Run(() => 
        {
            sc.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
        });
        sc.Start();
        await Task.Run(() =>
        {
            sc.WaitForStatus(ServiceControllerStatus.Running, timeout);
        });
    }

    public static void ShowRegionSettingsDialog()
    {
        var startInfo = new ProcessStartInfo();
        startInfo.Arguments = "International";
        startInfo.FileName = "control.exe";
        // Only starts the dialog. The process handle is released at once, without waiting for the
        // dialog to close.
        using (Process.Start(startInfo))
        {
        }
    }

    public static bool SystemPathVariableContainsFolder(string folderPath)
    {
        // Compares whole entries, so C:\Tools does not match C:\Tools2. The machine Path is
        // assumed to be set.
        return Environment.GetEnvironmentVariable(SYSTEM_PATH_VARIABLE_NAME, EnvironmentVariableTarget.Machine)!.Split(';').Contains(folderPath, StringComparer.OrdinalIgnoreCase);
    }

    public static void AddFolderToSystemPathVariable(string folderPath)
    {
        string oldPath = Environment.GetEnvironmentVariable(SYSTEM_PATH_VARIABLE_NAME, EnvironmentVariableTarget.Machine)!;
        // The folder is appended only if no existing entry matches it ignoring case, so repeated
        // calls add it once. The new value is written to the machine-level variable.
        if (!oldPath.Split(';').Contains(folderPath, StringComparer.OrdinalIgnoreCase))
        {
            string newPath = oldPath + ";" + folderPath;
            Environment.SetEnvironmentVariable(SYSTEM_PATH_VARIABLE_NAME, newPath, EnvironmentVariableTarget.Machine);
        }
    }
}
