using System;
using System.Diagnostics;
using System.IO;
using System.Management;
using Microsoft.Win32;

namespace VELVAVIK.Setup.Bootstrapper.Core
{
    /// <summary>
    /// Stellt Funktionen bezüglich Druckers, bspw. Versionsnummer des Druckertreibers bzw. ob ein Drucker eingerichtet ist.
    /// </summary>
    public static class PrinterService
    {
        /// <summary>
        /// Holt die Version des angegebenen Treibers des Druckers. Die Information wird aus der lokalen Registry gelesen.
        /// </summary>
        /// <param name="printerName">Name (in Deutsch) des Druckers, von dem die Druckertreiber-Informationen benötigt werden.</param>
        /// <param name="versionType">Versions-Typ, also ob die Version aus den Infos des Treiber-Binaries gewonnen werden soll (File) oder aus den Verpackungsmechanismus des Treibers (Product).</param>
        /// <param name="version">Versions-Variable, in die das Ergebnis hineingeschrieben wird.</param>
        /// <returns>Status, ob die Ausführung ohne Probleme (!= exception) endete.</returns>
        /// <exception cref="PrinterDriverNotFoundException">Falls in der Registry kein Name des Druckertreibers eingetragen ist.</exception>
        /// <exception cref="FileNotFoundException">Falls das Treiber-Binary nicht auffindbar war.</exception>
        public static bool GetPrinterDriverVersion(string printerName, PrinterVersionType versionType, out SetupVersion version)
        {
            // A null version is the result whenever the method returns false or throws.
            version = null; // Vorbelegung der Versionsvariable.

            // A printer without a key under the Printers branch gives false rather than an
            // exception.
            RegistryKey printerKey = GetPrinterRegistryKey(printerName); // Wir lesen alle Infos aus der Registry. Daher muss der passende Registry-Zweig gesucht werden.
            if (printerKey == null)
            {
                return false;
            }

            string printerSpoolerName;
            using (printerKey)
            {
                printerSpoolerName = printerKey.GetValue("Printer Driver")?.ToString(); // Auslesen des Namens des Anzeigespoolertreibers des Druckers aus der Registry.
            }
            if (string.IsNullOrWhiteSpace(printerSpoolerName))
            {
                throw new PrinterDriverNotFoundException(printerName);
            }

            string driverFilename = "";
            using (ManagementObjectSearcher printerDriversSearcher = new ManagementObjectSearcher(new SelectQuery("Win32_PrinterDriver"))) // Zugriff auf die Windows Management Instrumentation.
            using (ManagementObjectCollection printerDrivers = printerDriversSearcher.Get())
            {
                foreach (ManagementObject driver in printerDrivers) // Schleife über alle Drucker-Treiber.
                {
                    // The WMI driver name has the form "Name,Version,Environment", so the spooler
                    // driver name must be followed by the comma.
                    if (driver["Name"] != null && driver["Name"].ToString().StartsWith(printerSpoolerName + ",") && driver["DriverPath"] != null) // Prüfen, ob es der gesuchte Druckertreiber ist.
                    {
                        driverFilename = driver["DriverPath"].ToString(); // Pfad im Spoolerordner des gefundenen Druckertreibers.
                        break;
                    }
                }
            }

            // When no driver matched, driverFilename stays empty and this check fails, so an
            // unmatched driver ends in a FileNotFoundException.
            if (!File.Exists(driverFilename))
            {
                throw new FileNotFoundException("Der Drucker-Treiber '" + driverFilename + "' konnte nicht gefunden werden.", driverFilename);
            }

            // Any value other than File is treated as Product.
            if (versionType == PrinterVersionType.File)
            {
                version = new SetupVersion(FileVersionInfo.GetVersionInfo(driverFilename).FileVersion);
            }

            else // Product
            {
                version = new SetupVersion(FileVersionInfo.GetVersionInfo(driverFilename).ProductVersion);
            }

            return true;
        }

        /// <summary>
        /// Holt von dem angegebenen Drucker den Schlüssel aus der Registry anhand des Namens.
        /// </summary>
        /// <param name="printerName">Name des Druckers, von dem der Registry-Eintrag gewünscht ist.</param>
        private static RegistryKey GetPrinterRegistryKey(string printerName)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Print\Printers"))
            {
                if (key != null)
                {
                    // The caller gets the printer's subkey, or null when no printer has this name.
                    return key.OpenSubKey(printerName);
                }
            }

            return null;
        }

        public static bool IsPrinterAvailable(string printerName)
        {
            ManagementScope scope = new ManagementScope(ManagementPath.DefaultPath);
            scope.Connect();

            // Backslashes are doubled before quotes are escaped, because the other order would
            // double the backslashes added for the quotes. This keeps the name a single WQL string
            // literal.
            SelectQuery query = new SelectQuery() { QueryString = "SELECT * FROM Win32_Printer WHERE Name = '" + printerName.Replace(@"\", @"\\").Replace("'", @"\'") + "'" };
            ManagementObjectSearcher objSeacher = new ManagementObjectSearcher(scope, query);
            using (ManagementObjectCollection objCollection = objSeacher.Get())
            {
                // Any matching printer counts as available. WMI connection errors are not caught
                // here.
                return objCollection.Count > 0;
            }
        }
    }
}
