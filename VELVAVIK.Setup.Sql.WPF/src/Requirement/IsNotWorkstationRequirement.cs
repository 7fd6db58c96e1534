using VELVAVIK.Setup.Sql.WPF.Enum;

namespace VELVAVIK.Setup.Sql.WPF.Requirement
{
    /// <summary>
    /// SQL Server is installed on a server operating system only; a domain controller counts as a
    /// server.
    /// </summary>
    public class IsNotWorkstationRequirement : IRequirement
    {
        public bool IsFullfilled()
        {
            return WindowsOSHelper.GetOSProductType() != OSProductType.Workstation;
        }

        public string NotFullfilledText => "Microsoft SQL Server kann nur auf einem Windows Server-Betriebssystem installiert werden. Auf diesem Computer ist ein Arbeitsplatz-Betriebssystem installiert.";
    }
}
