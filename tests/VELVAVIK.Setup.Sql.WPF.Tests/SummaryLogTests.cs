/*
 * Tests that SqlServer reads the exit message and exit code from the setup's summary log under its
 * LogFilesRootDir. A subclass with no requirements points that folder at the TestData folder
 * beside the test assembly, or at a folder that does not exist. For the missing folder, both
 * results are null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using VELVAVIK.Setup.Bootstrapper.Core;
using VELVAVIK.Setup.Sql.WPF.Enum;
using VELVAVIK.Setup.Sql.WPF.Requirement;
using VELVAVIK.Setup.Sql.WPF.Service;
using Xunit;

namespace VELVAVIK.Setup.Sql.WPF.Tests
{
    public class SummaryLogTests
    {
        /// <summary>
        /// An edition whose setup logs are in the given folder.
        /// </summary>
        private class SqlServerWithLogsIn : SqlServer
        {
            private readonly string _logFilesRootDir;

            public SqlServerWithLogsIn(string logFilesRootDir)
                : base(new Bundle("{9C2B7E41-5D3A-4F6B-8E1C-2A7D9B3F4E50}", "VELVAVIK SQL Server Setup", new SetupVersion("1.0.0.0"), null, new List<Package>(), null))
            {
                _logFilesRootDir = logFilesRootDir;
            }

            /// <summary>
            /// Some edition id is required; SQL2019_64 serves as a fixed value here.
            /// </summary>
            public override PackageId PackageId => PackageId.SQL2019_64;
            protected override IEnumerable<IRequirement> TechnicalRequirements => new IRequirement[0];
            protected override IEnumerable<IRequirement> SpecialRequirements => new IRequirement[0];
            public override string LogFilesRootDir => _logFilesRootDir;
        }

        [Fact]
        public void SummaryLog_GivesExitMessageAndExitCode()
        {
            // TestData is looked up next to the built test assembly, so the file must be copied
            // there on build.
            var server = new SqlServerWithLogsIn(Path.Combine(Path.GetDirectoryName(typeof(SummaryLogTests).Assembly.Location), "TestData"));

            Assert.Equal("Passed but reboot required, see logs for details", server.GetSummaryLogExitMessage());
            // The summary log found there reports the reboot-required message with exit code 3010.
            Assert.Equal(3010, server.GetSummaryLogExitErrorCode());
        }

        [Fact]
        public void SummaryLog_WhenTheSetupWroteNone_GivesNothing()
        {
            // A random folder that is never created.
            var server = new SqlServerWithLogsIn(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")));

            Assert.Null(server.GetSummaryLogExitMessage());
            Assert.Null(server.GetSummaryLogExitErrorCode());
        }
    }
}
