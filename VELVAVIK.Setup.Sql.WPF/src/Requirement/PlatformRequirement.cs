/*
 * Checks the operating system's bitness against the architecture given at construction; the
 * requirement holds only when the two match.
 */
using System;
using VELVAVIK.Setup.Sql.WPF.Enum;

namespace VELVAVIK.Setup.Sql.WPF.Requirement
{
    /// <summary>
    /// The operating system must have the given architecture.
    /// </summary>
    public class PlatformRequirement : IRequirement
    {
        private readonly OSPlatformType _platformType;

        public PlatformRequirement(OSPlatformType platformType)
        {
            _platformType = platformType;
        }

        public bool IsFullfilled()
        {
            // This compares two flags, so asking for x86 on a 64-bit Windows gives true == false
            // and also fails.
            return Environment.Is64BitOperatingSystem == (_platformType == OSPlatformType.x64);
        }

        public string NotFullfilledText => $"Für diese SQL Server-Version wird ein {(_platformType == OSPlatformType.x64 ? "64" : "32")}-Bit-Betriebssystem benötigt.";
    }
}
