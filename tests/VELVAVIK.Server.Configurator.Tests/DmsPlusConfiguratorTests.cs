/*
 * Tests of DmsPlusConfigurator cover three things: the check of instance language against the
 * regional format, the setup manual address, and a database update for an instance without an
 * installation directory. Every test builds its SQL Express instance through CreateInstance, which
 * varies only the language and the database name.
 */
using System.Globalization;
using VELVAVIK.Server.Configurator.Models;
using Xunit;

namespace VELVAVIK.Server.Configurator.Tests
{
    public class DmsPlusConfiguratorTests
    {
        private readonly DmsPlusConfigurator _configurator = new DmsPlusConfigurator();

        /// <summary>
        /// Only a German instance depends on the regional format, which must then be German too.
        /// </summary>
        [Theory]
        [InlineData("de-DE", "de-DE", true)]
        [InlineData("de-DE", "en-US", false)]
        [InlineData("en-US", "de-DE", true)]
        public void InstanceLanguageEqualsRegionalFormat_ChecksGermanInstancesOnly(string instanceLanguage, string regionalFormat, bool expected)
        {
            // CurrentCulture is changed for the running thread, so the finally block puts it back
            // and later tests on that thread keep the regional format they expect.
            CultureInfo previousCulture = CultureInfo.CurrentCulture;
            try
            {
                CultureInfo.CurrentCulture = new CultureInfo(regionalFormat);

                // For example, an en-US instance under de-DE formatting expects true because the
                // check applies only to German instances.
                Assert.Equal(expected, _configurator.InstanceLanguageEqualsRegionalFormat(CreateInstance(CultureInfo.GetCultureInfo(instanceLanguage))));
            }
            finally
            {
                CultureInfo.CurrentCulture = previousCulture;
            }
        }

        [Fact]
        public void GetSetupManualUri_OutsideTheVendorDomain_HasNoHostPrefix()
        {
            Assert.Equal("https://vendor.example/fileadmin/user_upload/vendor/Handbuecher/SETUP.pdf",
                _configurator.GetSetupManualUri().AbsoluteUri);
        }

        /// <summary>
        /// A database found by search but no matching service leaves the installation directory
        /// empty, so there is no updater to start and nothing is run.
        /// </summary>
        [Fact]
        public async Task UpdateDatabaseAsync_WithoutInstallationDirectory_StartsNothing()
        {
            // There is no assertion, so the test passes as long as the awaited update completes
            // without throwing.
            await _configurator.UpdateDatabaseAsync(CreateInstance(CultureInfo.GetCultureInfo("en-US"), "VELVAVIK"));
        }

        private static SqlServerInstance CreateInstance(CultureInfo language, string database = "")
        {
            // The flag after the filestream level is true only when a database name is given: the
            // default "" gives false, and "VELVAVIK" gives true.
            return new SqlServerInstance("SQLEXPRESS", SqlServerEdition.Express, FilestreamAccessLevel.Disabled, database.Length > 0, false,
                false, false, false, false, false, false, true, language,
                new VELVAVIKInstallationInfo(new DbSettings(@"HOST\SQLEXPRESS", database), string.Empty, false),
                @"HOST\SQLEXPRESS", "MSSQL$SQLEXPRESS", "15.0.2000.5");
        }
    }
}
