namespace VELVAVIK.Server.Configurator.Models
{
    /// <summary>
    /// The product database found on an instance and the directory of the service using it (empty
    /// when no service was matched).
    /// </summary>
    public class VELVAVIKInstallationInfo
    {
        public VELVAVIKInstallationInfo(DbSettings dbSettings, string velvavikWinDirectory, bool hostsDatabaseWithFilestreamColumn)
        {
            DbSettings = dbSettings;
            VelvavikWinDirectory = velvavikWinDirectory;
            HostsDatabaseWithFilestreamColumn = hostsDatabaseWithFilestreamColumn;
        }

        public DbSettings DbSettings { get; }

        public string VelvavikWinDirectory { get; }

        public bool HostsDatabaseWithFilestreamColumn { get; }
    }
}
