/*
 * Discovers SQL Server instances on the network and probes them with Windows-authenticated
 * connections. One method checks whether an instance answers a query, another whether a named
 * database exists on it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Threading;
using System.Threading.Tasks;

namespace VELVAVIK.Setup.Bootstrapper.Core
{
    public static class SqlService
    {
        public static List<SqlInstance> FindInstances()
        {
            List<SqlInstance> instances = new List<SqlInstance>();
            // SqlDataSourceEnumerator queries the network, so the result depends on which servers
            // respond. Unreadable Version values become null through TryGetVersion.
            using (DataTable dataTable = SqlDataSourceEnumerator.Instance.GetDataSources())
            {
                foreach (DataRow row in dataTable.Rows)
                {
                    string server = row["ServerName"]?.ToString();
                    // A DBNull cell becomes an empty string through ToString rather than null, so
                    // callers may see "" for the server or instance name.
                    string instanceName = row["InstanceName"]?.ToString();
                    Version version = TryGetVersion(row["Version"]?.ToString());

                    instances.Add(new SqlInstance(server, instanceName, version));
                }
            }

            return instances;
        }

        public static async Task<bool> IsInstanceAccessibleAsync(string sqlInstance, CancellationToken cancellationToken, int connectionTimeout = 30)
        {
            // Blank input yields false rather than an exception, unlike DatabaseExists.
            if (string.IsNullOrWhiteSpace(sqlInstance))
            {
                return false;
            }

            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder
            {
                DataSource = sqlInstance,
                ConnectTimeout = connectionTimeout,
                IntegratedSecurity = true
            };

            // Cancellation is checked before a connection is created. connectionTimeout is in
            // seconds and bounds the connection attempt.
            cancellationToken.ThrowIfCancellationRequested();
            using (SqlConnection conn = new SqlConnection(builder.ToString()))
            {
                try
                {
                    await conn.OpenAsync(cancellationToken).ConfigureAwait(false);
                    using (SqlCommand cmd = new SqlCommand("SELECT 1", conn))
                    {
                        return (int)await cmd.ExecuteScalarAsync(cancellationToken).ConfigureAwait(false) == 1;
                    }
                }
                catch (OperationCanceledException)
                {
                    // Cancellation is passed on to the caller, while any other failure, such as a
                    // login error, timeout or unreachable server, is reported as false.
                    throw;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        public static bool DatabaseExists(string sqlInstance, string database, int connectionTimeout = 30)
        {
            if (string.IsNullOrWhiteSpace(sqlInstance))
            {
                throw new ArgumentNullException(nameof(sqlInstance));
            }

            if (string.IsNullOrWhiteSpace(database))
            {
                throw new ArgumentNullException(nameof(database));
            }

            SqlConnectionStringBuilder sqlConnectionStringBuilder = new SqlConnectionStringBuilder
            {
                DataSource = sqlInstance,
                ConnectTimeout = connectionTimeout,
                IntegratedSecurity = true
            };

            using (SqlConnection conn = new SqlConnection(sqlConnectionStringBuilder.ToString()))
            {
                // Connection or login failures are not caught here and reach the caller as
                // exceptions.
                conn.Open();

                using (SqlCommand cmd = new SqlCommand("SELECT DB_ID(@database)", conn))
                {
                    // The database name is sent as a parameter, so it is not spliced into the SQL
                    // text.
                    cmd.Parameters.Add("@database", SqlDbType.NVarChar).Value = database;

                    return cmd.ExecuteScalar() != DBNull.Value; // Null if unknown database, 1..n if found - Thats indeed odd. ;-) 
                }
            }
        }

        private static Version TryGetVersion(string plainVersion)
        {
            // Null, empty or malformed strings give null instead of throwing; for example,
            // "13.0.1601.5" parses to a Version.
            return Version.TryParse(plainVersion, out Version versionInfo) ? versionInfo : null;
        }
    }
}
