/*
 * Tests the SQL Server requirements that read Windows facts from the registry. They run only under
 * Mono, where the static constructor points the registry at a new temporary folder. Each test
 * rewrites one key under HKEY_LOCAL_MACHINE with the facts of one system. The tests then check
 * which editions pass their technical requirements, how ProductType maps to OSProductType and to
 * the not-workstation requirement, and that an instance named velvavik blocks the installation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using VELVAVIK.Setup.Bootstrapper.Core;
using VELVAVIK.Setup.Sql.WPF.Enum;
using VELVAVIK.Setup.Sql.WPF.Requirement;
using VELVAVIK.Setup.Sql.WPF.Service;
using Xunit;

namespace VELVAVIK.Setup.Sql.WPF.Tests
{
    /// <summary>
    /// Runs only under Mono, whose registry is a folder that MONO_REGISTRY_PATH moves to a
    /// temporary place; on Windows these tests would write the real HKEY_LOCAL_MACHINE.
    /// </summary>
    public sealed class MonoRegistryTheoryAttribute : TheoryAttribute
    {
        /// <summary>
        /// Setting Skip in the constructor makes xUnit skip every theory marked with this
        /// attribute. The type "Mono.Runtime" exists only under Mono.
        /// </summary>
        public MonoRegistryTheoryAttribute()
        {
            if (Type.GetType("Mono.Runtime") == null)
            {
                Skip = "Needs the registry of Mono.";
            }
        }
    }

    /// <summary>
    /// The requirements read the Windows facts from HKEY_LOCAL_MACHINE; each test writes the facts
    /// of one system there.
    /// </summary>
    public class RequirementTests
    {
        private const string CurrentVersionKey = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";
        private const string ProductOptionsKey = @"SYSTEM\CurrentControlSet\Control\ProductOptions";
        private const string InstanceNamesKey = @"SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names\SQL";

        /// <summary>
        /// Runs once before the class is first used; the GUID gives each run its own registry
        /// folder.
        /// </summary>
        static RequirementTests()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "sql-setup-tests-registry-" + Guid.NewGuid().ToString("N")));
        }

        /// <summary>
        /// Deletes the key and its subkeys, with no error if it is missing (false), and then
        /// creates it afresh, so no values from an earlier test remain. The 64-bit view is opened
        /// explicitly.
        /// </summary>
        private static RegistryKey WriteKey(string path)
        {
            var localMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            localMachine.DeleteSubKeyTree(path, false);
            return localMachine.CreateSubKey(path);
        }

        /// <summary>
        /// Each row holds the major version (null means it is not written), CurrentVersion, build,
        /// EditionID and the expected editions. On build 14393, ServerSolution gets only 2016 while
        /// ServerStandard gets all four. On build 20348, ServerSolution also gets all four. Build
        /// 9600 gets 2016 and 2017.
        /// </summary>
        public static IEnumerable<object[]> Systems => new[]
        {
            // Windows Server 2012 R2 keeps its version only in CurrentVersion.
            new object[] { null, "6.3", "9600", "ServerStandard", new[] { "SQL2016_SP2_64", "SQL2017_64" } },
            new object[] { 10, "6.3", "14393", "ServerSolution", new[] { "SQL2016_SP2_64" } },
            new object[] { 10, "6.3", "14393", "ServerStandard", new[] { "SQL2016_SP2_64", "SQL2017_64", "SQL2019_64", "SQL2022_64" } },
            new object[] { 10, "6.3", "20348", "ServerSolution", new[] { "SQL2016_SP2_64", "SQL2017_64", "SQL2019_64", "SQL2022_64" } },
        };

        /// <summary>
        /// The editions the welcome page offers: those whose technical requirements hold.
        /// </summary>
        [MonoRegistryTheory]
        [MemberData(nameof(Systems))]
        public void Editions_AreOfferedByWindowsVersionAndEdition(int? majorVersion, string currentVersion, string build, string editionId, string[] expected)
        {
            using (var key = WriteKey(CurrentVersionKey))
            {
                // Major and minor version are written as DWORDs, and only when the row gives a
                // major version.
                if (majorVersion != null)
                {
                    key.SetValue("CurrentMajorVersionNumber", majorVersion.Value, RegistryValueKind.DWord);
                    key.SetValue("CurrentMinorVersionNumber", 0, RegistryValueKind.DWord);
                }
                key.SetValue("CurrentVersion", currentVersion);
                key.SetValue("CurrentBuildNumber", build);
                key.SetValue("EditionID", editionId);
            }
            // A bundle with an empty package list, needed to construct the editions.
            var bundle = new Bundle("{9C2B7E41-5D3A-4F6B-8E1C-2A7D9B3F4E50}", "VELVAVIK SQL Server Setup", new SetupVersion("1.0.0.0"), null, new List<Package>(), null);

            // Where is lazy, so the requirements are checked only when the assertion enumerates
            // the result. The order of this array is the order expected.
            var offered = new SqlServer[] { new SQL2016_SP2_64(bundle), new SQL2017_64(bundle), new SQL2019_64(bundle), new SQL2022_64(bundle) }
                .Where(s => s.TechnicalRequirementsFullfilled());

            Assert.Equal(expected, offered.Select(s => s.PackageId.ToString()));
        }

        /// <summary>
        /// WinNT maps to Workstation, ServerNT to Server and LanmanNT to Server_DomainController.
        /// Only the workstation fails the not-workstation requirement.
        /// </summary>
        [MonoRegistryTheory]
        [InlineData("WinNT", OSProductType.Workstation, false)]
        [InlineData("ServerNT", OSProductType.Server, true)]
        [InlineData("LanmanNT", OSProductType.Server_DomainController, true)]
        public void ProductType_DecidesServerAndDomainController(string productType, OSProductType expectedType, bool expectedIsNotWorkstation)
        {
            using (var key = WriteKey(ProductOptionsKey))
            {
                key.SetValue("ProductType", productType);
            }

            Assert.Equal(expectedType, WindowsOSHelper.GetOSProductType());
            Assert.Equal(expectedIsNotWorkstation, new IsNotWorkstationRequirement().IsFullfilled());
        }

        [MonoRegistryTheory]
        [InlineData(new[] { "SQLEXPRESS" }, true)]
        [InlineData(new[] { "SQLEXPRESS", "velvavik" }, false)]
        public void VELVAVIKInstance_BlocksTheInstallation(string[] instances, bool expected)
        {
            using (var key = WriteKey(InstanceNamesKey))
            {
                foreach (string instance in instances)
                {
                    // The value names are the instance names, and the data follows the form
                    // MSSQL15.<NAME>.
                    key.SetValue(instance, "MSSQL15." + instance.ToUpperInvariant());
                }
            }

            // SQLEXPRESS alone passes; adding a velvavik instance makes the requirement fail.
            Assert.Equal(expected, new VELVAVIKSqlInstanceNotInstalled().IsFullfilled());
        }
    }
}
