using Microsoft.Data.SqlClient;

namespace VELVAVIK.Server.Configurator.Models
{
    /// <summary>
    /// Server and database of one connection; an empty database means the login's default
    /// database.
    /// </summary>
    public class DbSettings
    {
        public DbSettings(string server, string database)
        {
            Server = server;
            Database = database;
        }

        public string Server { get; }

        public string Database { get; }

        /// <summary>
        /// Connects as the current Windows user, whose rights the sysadmin check reads. Local
        /// instances mostly have a self-signed certificate, so it is trusted; a short timeout keeps
        /// an unreachable instance from stalling every check in turn.
        /// </summary>
        public string GetConnectionString()
        {
            return new SqlConnectionStringBuilder
            {
                DataSource = Server,
                InitialCatalog = Database,
                IntegratedSecurity = true,
                TrustServerCertificate = true,
                ConnectTimeout = 5
            }.ConnectionString;
        }
    }
}
