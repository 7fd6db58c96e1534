using System;
using VELVAVIK.Setup.Sql.WPF.Enum;

namespace VELVAVIK.Setup.Sql.WPF.Requirement
{
    /// <summary>
    /// The Windows version must be at least the given one. A minimum without build number, such
    /// as 10.0, accepts every build of that version.
    /// </summary>
    public class OSRequirement : IRequirement
    {
        private readonly Version _minimumVersion;

        public OSRequirement(Version minimumVersion)
        {
            _minimumVersion = minimumVersion ?? throw new ArgumentNullException(nameof(minimumVersion));
        }

        public bool IsFullfilled()
        {
            return WindowsOSHelper.GetOSVersion() >= _minimumVersion;
        }

        public string NotFullfilledText => $"Für diese SQL Server-Version wird mindestens die Windows-Version {_minimumVersion} benötigt.";
    }
}
