/*
 * Writes throw-away log files to the temp folder and checks how LogFileFactory sorts them into
 * Burn and MSI logs, and how MsiLogFile spots a failure. MsiLog builds a UTF-16 MSI log whose last
 * line carries the engine's return code. With 1603 the error text must name the failed action and
 * the two error lines above the custom action's return line. With 0 no error is reported.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace VELVAVIK.Setup.Bootstrapper.Burn.Tests
{
    public class LogFileTests
    {
        private const string MsiHeader = "MSI (c) (AB:CD) [12:00:00:000]: Resetting cached policy values";
        private const string ErrorLine = "VELVAVIK Error: Die Datenbank konnte nicht angelegt werden.";
        private const string DetailLine = "MSI (s) (AB:CD) [12:00:04:000]: Datenbank VELVAVIK: Anmeldung fehlgeschlagen.";
        private const string InfoLine = "MSI (s) (AB:CD) [12:00:04:100]: CustomMsiInfo <MSIInfo><Message>Schritt 2</Message></MSIInfo>";
        private const string CustomActionLine = "CustomAction CreateDatabase returned actual error code 1603 (note this may not be 100% accurate if translation happened inside sandbox)";

        private static string Write(Encoding encoding, params string[] lines)
        {
            // A new GUID in each name keeps files from different tests and runs apart.
            var path = Path.Combine(Path.GetTempPath(), "log-" + Guid.NewGuid().ToString("N") + ".log");
            File.WriteAllLines(path, lines, encoding);
            return path;
        }

        /// <summary>
        /// Encoding.Unicode writes UTF-16 with a byte order mark. The exit code goes into the final
        /// 'MainEngineThread is returning' line, which decides whether an error is reported.
        /// </summary>
        private static string MsiLog(int exitCode) => Write(Encoding.Unicode, MsiHeader, "MSI (s) (AB:CD) [12:00:01:000]: Doing action: CreateDatabase",
            ErrorLine, DetailLine, InfoLine, CustomActionLine, $"MSI (s) (AB:CD) [12:00:05:000]: MainEngineThread is returning {exitCode}");

        [Fact]
        public void LogFileFactory_TellsBurnAndMsiLogsApart_AndDropsOtherFiles()
        {
            var burnLog = Write(Encoding.UTF8, "[0A0B:0C0D][2024-01-31T12:00:00]i001: Burn v3.14.1.0, Windows v10.0", "[0A0B:0C0D][2024-01-31T12:00:01]i000: Setting string variable");
            var other = Write(Encoding.UTF8, "Kein Protokoll");

            // The files go in as Burn, MSI and plain text. The result keeps that order and drops
            // the file that matches neither format.
            var logFiles = new LogFileFactory(new List<string> { burnLog, MsiLog(0), other }).GetLogFiles();

            Assert.Equal(new[] { typeof(BurnLogFile), typeof(MsiLogFile) }, logFiles.Select(f => f.GetType()));
            // The Burn log holds only informational lines, so it reports no error.
            Assert.False(logFiles[0].HasError(out _));
        }

        [Fact]
        public void MsiLogFile_OnExitCode1603_ReportsTheFailedCustomActionWithTheLinesAboveIt()
        {
            var logFile = new MsiLogFile(MsiLog(1603));

            Assert.True(logFile.HasError(out string lastError));
            // The header ends with its own \n before the joining newline. The CustomMsiInfo line
            // above the return line is not part of the reported text.
            Assert.Equal(string.Join(Environment.NewLine, "Es ist ein Fehler beim Ausführen der Msi-Datei aufgetreten:\n", "Aktion: CreateDatabase", ErrorLine, DetailLine), lastError);
        }

        [Fact]
        public void MsiLogFile_OnExitCode0_ReportsNoError()
        {
            Assert.False(new MsiLogFile(MsiLog(0)).HasError(out _));
        }
    }
}
