namespace VELVAVIK.Server.Configurator.Models
{
    /// <summary>
    /// Result of reading a service's INI files: either the configured database or the step that
    /// failed, naming the path concerned.
    /// </summary>
    public abstract class IniConfiguration
    {
        public sealed class DbIniConfiguration : IniConfiguration
        {
            public DbIniConfiguration(string server, string database)
            {
                Server = server;
                Database = database;
            }

            public string Server { get; }

            public string Database { get; }
        }

        /// <summary>
        /// config.ini exists but has no DataDir in [General].
        /// </summary>
        public sealed class DataDirNotConfigured : IniConfiguration
        {
            public DataDirNotConfigured(string configIniPath)
            {
                ConfigIniPath = configIniPath;
            }

            public string ConfigIniPath { get; }
        }

        /// <summary>
        /// The database INI below DataDir does not exist.
        /// </summary>
        public sealed class DbIniMissing : IniConfiguration
        {
            public DbIniMissing(string dbIniPath)
            {
                DbIniPath = dbIniPath;
            }

            public string DbIniPath { get; }
        }

        /// <summary>
        /// config.ini does not exist in the service directory.
        /// </summary>
        public sealed class ConfigIniMissing : IniConfiguration
        {
            public ConfigIniMissing(string configIniPath)
            {
                ConfigIniPath = configIniPath;
            }

            public string ConfigIniPath { get; }
        }
    }
}
