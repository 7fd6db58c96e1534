using VELVAVIK.Setup.Sql.WPF.Enum;

namespace VELVAVIK.Setup.Sql.WPF.Requirement
{
    /// <summary>
    /// Windows Server 2016 Essentials is version 10.0 build 14393 with the edition id
    /// "ServerSolution", which all Essentials editions of Windows Server carry.
    /// </summary>
    public class NotWindowsServer2016Essentials : IRequirement
    {
        private const int WINDOWS_SERVER_2016_BUILD = 14393;
        private const string ESSENTIALS_EDITION_ID = "ServerSolution";

        public bool IsFullfilled()
        {
            return !(WindowsOSHelper.GetOSVersion().Build == WINDOWS_SERVER_2016_BUILD && WindowsOSHelper.GetEditionId() == ESSENTIALS_EDITION_ID);
        }

        public string NotFullfilledText => "Diese SQL Server-Version kann nicht unter Windows Server 2016 Essentials installiert werden.";
    }
}
