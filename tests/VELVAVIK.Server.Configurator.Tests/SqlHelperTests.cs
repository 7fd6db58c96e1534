using System.Net;
using System.Net.Sockets;
using Microsoft.Data.SqlClient;
using VELVAVIK.Server.Configurator.Models;
using Xunit;
using static VELVAVIK.Server.Configurator.Helpers.SqlHelper;

namespace VELVAVIK.Server.Configurator.Tests
{
    public class SqlHelperTests
    {
        /// <summary>
        /// The name is pasted after @@, so anything but a word must be refused before a connection
        /// is made. A listener stands in for the server and records whether it was contacted.
        /// </summary>
        [Theory]
        [InlineData("SERVICENAME", true)]
        [InlineData("SERVICENAME; DROP DATABASE x", false)]
        public async Task ReadConfigurationValueAsync_ConnectsOnlyForAWord(string configurationFunction, bool expectConnection)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                Task<TcpClient> accepted = listener.AcceptTcpClientAsync();
                var dbSettings = new DbSettings($"tcp:127.0.0.1,{((IPEndPoint)listener.LocalEndpoint).Port}", "master");

                Task<string?> read = ReadConfigurationValueAsync<string>(dbSettings, configurationFunction);
                // The stand-in server hangs up on the first connection, so a connecting read fails
                // at once instead of waiting for its timeout.
                Task first = await Task.WhenAny(read, accepted);
                if (first == accepted)
                {
                    (await accepted).Dispose();
                }

                Assert.Null(await read);
                Assert.Equal(expectConnection, accepted.IsCompletedSuccessfully);
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public async Task Reads_WithoutReachableServer_ReturnDefaults()
        {
            DbSettings dbSettings = UnreachableServer();

            Assert.Equal(SqlServerEdition.Undefined, await ReadServerPropertyAsync<SqlServerEdition>(dbSettings, "EditionId"));
            Assert.Equal(string.Empty, await ReadFullTextServicePropertyAsync(dbSettings, "load_os_resources"));
            Assert.Null(await FindVELVAVIKDatabaseOnInstanceAsync(dbSettings));
            Assert.False(await IsLoginEnabledAsync(dbSettings));
        }

        /// <summary>
        /// Changes are not swallowed like reads, so the caller can report them.
        /// </summary>
        [Fact]
        public async Task Changes_WithoutReachableServer_Throw()
        {
            DbSettings dbSettings = UnreachableServer();

            await Assert.ThrowsAsync<SqlException>(() => EnableFilestreamAsync(dbSettings, FilestreamAccessLevel.RemoteFullAccessEnabled));
            await Assert.ThrowsAsync<SqlException>(() => ChangeFullTextServicePropertyAsync(dbSettings, "load_os_resources", "1"));
        }

        /// <summary>
        /// A loopback port that was just free, so nothing listens there.
        /// </summary>
        private static DbSettings UnreachableServer()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return new DbSettings($"tcp:127.0.0.1,{port}", "master");
        }
    }
}
