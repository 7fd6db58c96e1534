using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using VELVAVIK.Setup.Bootstrapper.Core;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace VELVAVIK.Setup.Bootstrapper.Burn
{
    /// <summary>
    /// This service uses embedded helper methods of the BootstrapperApplication class, which means it needs access to the 
    /// engine object.
    /// </summary>
    public class BurnInfoService : BurnVariableService
    {
        public string BundleVersionString => GetValue(BurnBuiltInVariable.WixBundleVersion).ToString();

        public string BundleName => GetValue(BurnBuiltInVariable.WixBundleName).ToString();

        public string BundleTag => GetValue(BurnBuiltInVariable.WixBundleTag).ToString();

        /// <summary>
        /// Reflects how the engine was launched, for example full UI or silent.
        /// </summary>
        public UIDisplayType DisplayType => _context.BA.Command.Display.ToUIDisplayType();

        /// <summary>
        /// This is the directory that the install source files are in
        /// </summary>
        public string BundleSourceDirectory => GetValue(BurnBuiltInVariable.WixBundleSourceProcessFolder).ToString().TrimEnd(Path.DirectorySeparatorChar);

        public string BundleSourceFile => GetValue(BurnBuiltInVariable.WixBundleSourceProcessPath).ToString();

        public string BootstrapperApplicationDirectory => Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location.TrimEnd(Path.DirectorySeparatorChar));

        public bool IsElevated {
            get
            {
                int bundleElevatedValue;
                bool success = int.TryParse(GetValue(BurnBuiltInVariable.WixBundleElevated).ToString(), out bundleElevatedValue);
                // Only the exact value 1 means elevated; a non-numeric or missing value yields
                // false.
                return success && bundleElevatedValue == 1;
            }
        }

        public string LogFile => GetValue(BurnBuiltInVariable.WixBundleLog).ToString();

        public bool ShowHelp => _context.BA.Command.Action == LaunchAction.Help;

        public BurnInfoService(BurnContext context) : base(context)
        {
        }

        /// <summary>
        /// Gets the file path of a log file that was created for the given package
        /// </summary>
        /// <returns>null if the requested parameter does not exist</returns>
        public string GetPackageLogFilePath(string packageId)
        {
            // Package log paths are stored under the log variable name plus "_" and the package
            // id, e.g. "WixBundleLog_MyPkg".
            string logPathKey = BurnBuiltInVariable.WixBundleLog + "_" + packageId;
            return GetValue(logPathKey)?.ToString();
        }

        public IEnumerable<string> GetLogFiles()
        {
            // Passing null means no extra file names are added.
            return GetLogFiles(null);
        }

        /// <summary>
        /// This method returs all log files which were written by the sub installers. 
        /// </summary>
        /// <param name="additionalLogFilenames">Additional log filenames like the exe.log</param>
        /// <returns></returns>
        public IEnumerable<string> GetLogFiles(params string[] additionalLogFilenames)
        {                        
            var files = new List<string>();    
            //from https://msdn.microsoft.com/en-us/library/windows/desktop/aa372024(v=vs.85).aspx  
            //  Note that logging information may also be written to additional log files created by Windows Installer and by each package in the bundle. 
            //  Windows Installer typically appends "_<counter>" to the filename (as in "C:\LogFile_001.txt"), but may change its naming behavior in the future.
            var logFilesDir = Path.GetDirectoryName(LogFile);
            // The wildcard matches the main log and numbered siblings such as "Setup_001.log", with
            // the extension of the main log.
            var searchFilter = Path.GetFileNameWithoutExtension(LogFile) + "*" + Path.GetExtension(LogFile);
            files.AddRange(Directory.EnumerateFiles(logFilesDir, searchFilter, SearchOption.TopDirectoryOnly));

            //add also the given files
            if (additionalLogFilenames != null)
            {
                // Extra names are resolved in the log directory and kept only if they exist, so
                // absent files never appear in the result.
                files.AddRange(
                    additionalLogFilenames
                    .Select(f => Path.Combine(logFilesDir, f))
                    .Where(p => File.Exists(p))
                );
            }
            return files;
        }
    }
}
