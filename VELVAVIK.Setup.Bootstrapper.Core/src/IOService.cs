using System;
using System.IO;

namespace VELVAVIK.Setup.Bootstrapper.Core
{
    /// <summary>
    /// Stellt Pfade des Systems bereit.
    /// </summary>
    public static class IOService
    {
        /// <summary>
        /// Holt das Systemlaufwerk, z. B. "C:\".
        /// </summary>
        public static string GetSystemDrive()
        {
            return Path.GetPathRoot(Environment.SystemDirectory);
        }

        /// <summary>
        /// Holt das Programme-Verzeichnis des angegebenen Typs.
        /// </summary>
        public static string GetProgramFilesDirectory(ProgramFilesDirectoryType type)
        {
            switch (type)
            {
                case ProgramFilesDirectoryType.Default:
                    // Ein 32-Bit-Prozess (wie der Bootstrapper) erhält unter "ProgramFiles" das
                    // x86-Verzeichnis; das native Verzeichnis steht dann in "ProgramW6432".
                    if (Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess)
                    {
                        return Environment.GetEnvironmentVariable("ProgramW6432");
                    }

                    return Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                default:
                    throw new EnumTypeNotSupportedException(type.ToString());
            }
        }
    }
}
