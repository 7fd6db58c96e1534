namespace VELVAVIK.Server.Configurator.Models
{
    /// <summary>
    /// An installed product service, its directory and what its INI files say about the database.
    /// </summary>
    public class VELVAVIKServiceInstance
    {
        public VELVAVIKServiceInstance(string serviceName, string velvavikWinDirectory, IniConfiguration dbIniConfiguration)
        {
            ServiceName = serviceName;
            VelvavikWinDirectory = velvavikWinDirectory;
            DbIniConfiguration = dbIniConfiguration;
        }

        public string ServiceName { get; }

        public string VelvavikWinDirectory { get; }

        public IniConfiguration DbIniConfiguration { get; }
    }
}
