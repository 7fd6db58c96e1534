namespace VELVAVIK.Server.Configurator.Helpers;

using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

public static class InstallHelper
{
    private const int EXIT_CODE_SUCCESS = 0;
    private const int EXIT_CODE_SUCCESS_REBOOT_REQUIRED = 3010;

    /// <summary>
    /// Runs the SQL Server Express media unattended to add the full-text feature to an existing
    /// instance. Throws when setup fails.
    /// </summary>
    public static async Task InstallSqlServerFullTextFeatureAsync(string setupFile, string instanceName)
    {
        int exitCode = await RunAsync(setupFile,
            $"/Q /ACTION=Install /FEATURES=FullText /INSTANCENAME=\"{instanceName}\" /IACCEPTSQLSERVERLICENSETERMS");

        if (!IsSuccess(exitCode))
        {
            throw new InvalidOperationException("Installation der Volltextsuche fehlgeschlagen. " +
                $"ExitCode: {exitCode}");
        }
    }

    /// <summary>
    /// Extracts a self-extracting Office package into a folder beside it and returns the first
    /// extracted file matching the pattern.
    /// </summary>
    public static async Task<string> ExtractMSIFromInstaller(string setupFile, string searchPattern)
    {
        string extractFolder = Path.Combine(Path.GetDirectoryName(setupFile)!, Path.GetFileNameWithoutExtension(setupFile));
        Directory.CreateDirectory(extractFolder);

        int exitCode = await RunAsync(setupFile, $"/extract:\"{extractFolder}\" /quiet");

        string? extractedFile = Directory.GetFiles(extractFolder, searchPattern, SearchOption.AllDirectories).FirstOrDefault();
        if (!IsSuccess(exitCode) || extractedFile is null)
        {
            throw new InvalidOperationException($"Entpacken von {Path.GetFileName(setupFile)} fehlgeschlagen. " +
                $"ExitCode: {exitCode}");
        }

        return extractedFile;
    }

    /// <summary>
    /// Installs the filter pack from its MSI, or applies its service pack from the MSP, without UI.
    /// True when Windows Installer reports success.
    /// </summary>
    public static async Task<bool> InstallOfficeIFilterAsync(string msiOrMspPath, bool isServicePack)
    {
        return IsSuccess(await RunAsync("msiexec.exe", $"{(isServicePack ? "/p" : "/i")} \"{msiOrMspPath}\" /qn /norestart"));
    }

    /// <summary>
    /// Removes the product with this uninstall id (its product code) without UI. True when
    /// Windows Installer reports success.
    /// </summary>
    public static async Task<bool> UninstallOfficeIFilterAsync(string installedProgramId)
    {
        return IsSuccess(await RunAsync("msiexec.exe", $"/x \"{installedProgramId}\" /qn /norestart"));
    }

    public static async Task InstallAdobeIFilterAsync(string setupFile)
    {
        int exitCode = await RunAsync("msiexec.exe", $"/i \"{setupFile}\" /qn /norestart");

        if (!IsSuccess(exitCode))
        {
            throw new InvalidOperationException("Installation des PDF-IFilters fehlgeschlagen. " +
                $"ExitCode: {exitCode}");
        }
    }

    /// <summary>
    /// Runs the product's database tool against the given database. The tool is assumed to take
    /// its arguments as /Name=Value, like the product's setup programs.
    /// </summary>
    public static async Task UpdateVELVAVIKDatabase(string dbInitExePath, string server, string database)
    {
        int exitCode = await RunAsync(dbInitExePath, $"/Server=\"{server}\" /Database=\"{database}\"");

        if (exitCode != EXIT_CODE_SUCCESS)
        {
            throw new InvalidOperationException("Aktualisierung der Datenbank fehlgeschlagen. " +
                $"ExitCode: {exitCode}");
        }
    }

    /// <summary>
    /// Installs a Windows Server feature by its Server Manager name. The ServerManager module is
    /// imported so that Windows Server 2008 R2 has the cmdlet too.
    /// </summary>
    public static async Task InstallWindowsFeature(string featureId)
    {
        int exitCode = await RunAsync("powershell.exe",
            "-NoProfile -NonInteractive -ExecutionPolicy Bypass -Command " +
            $"\"Import-Module ServerManager; if (-not (Add-WindowsFeature -Name '{featureId}').Success) {{ exit 1 }}\"");

        if (exitCode != EXIT_CODE_SUCCESS)
        {
            throw new InvalidOperationException($"Installation des Windows-Features {featureId} fehlgeschlagen. " +
                $"ExitCode: {exitCode}");
        }
    }

    /// <summary>
    /// 3010 means success with a restart still to come, which the installers leave to the user.
    /// </summary>
    private static bool IsSuccess(int exitCode)
    {
        return exitCode is EXIT_CODE_SUCCESS or EXIT_CODE_SUCCESS_REBOOT_REQUIRED;
    }

    private static async Task<int> RunAsync(string fileName, string arguments)
    {
        using (Process process = Process.Start(new ProcessStartInfo(fileName, arguments) { UseShellExecute = false, CreateNoWindow = true })!)
        {
            await process.WaitForExitAsync();
            return process.ExitCode;
        }
    }
}
