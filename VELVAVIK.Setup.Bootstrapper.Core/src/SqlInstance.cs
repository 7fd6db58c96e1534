using System;

namespace VELVAVIK.Setup.Bootstrapper.Core
{
    /// <summary>
    /// Eine im Netzwerk gefundene SQL Server-Instanz. Die Standardinstanz hat einen leeren Instanznamen.
    /// </summary>
    public class SqlInstance
    {
        public string ServerName { get; private set; }

        public string InstanceName { get; private set; }

        /// <summary>
        /// Null, wenn keine Version gemeldet wurde.
        /// </summary>
        public Version Version { get; private set; }

        public SqlInstance(string serverName, string instanceName, Version version)
        {
            ServerName = serverName;
            InstanceName = instanceName;
            Version = version;
        }
    }
}
