/*
 * Builds LogFile objects from a list of paths, choosing the MSI or the Burn log type for each
 * path.
 */
using System;
using System.Collections.Generic;
using VELVAVIK.Setup.Bootstrapper.Core;

namespace VELVAVIK.Setup.Bootstrapper.Burn
{
    public class LogFileFactory
    {
        private readonly List<string> _logFilePaths;

        /// <summary>
        /// The list is kept by reference, so later changes to it show up in the next GetLogFiles
        /// call.
        /// </summary>
        public LogFileFactory(List<string> logFilePaths)
        {
            _logFilePaths = logFilePaths ?? throw new ArgumentNullException("logFilePaths");
        }
        public List<LogFile> GetLogFiles()
        {
            List<LogFile> result = new List<LogFile>();
            foreach (var fileName in _logFilePaths)
            {
                // The MSI test runs first, so a path matching both types becomes an MsiLogFile.
                // Paths matching neither are skipped without error, and the input order is kept.
                if (MsiLogFile.IsFileFromCurrentType(fileName))
                {
                    result.Add(new MsiLogFile(fileName));
                }
                else
                {
                    if (BurnLogFile.IsCurrentLogFileType(fileName))
                    {
                        result.Add(new BurnLogFile(fileName));
                    }
                }
            }
            return result;
        }
    }
}
