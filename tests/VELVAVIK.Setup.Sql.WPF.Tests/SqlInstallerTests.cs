using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using BurnEngine.Stub;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using VELVAVIK.Setup.Bootstrapper.Burn;
using VELVAVIK.Setup.Bootstrapper.Core;
using VELVAVIK.Setup.Sql.WPF.Installer;
using VELVAVIK.Setup.Sql.WPF.Service;
using Xunit;

namespace VELVAVIK.Setup.Sql.WPF.Tests
{
    /// <summary>
    /// A bootstrapper application that is loaded but not run, for driving the installer directly.
    /// </summary>
    internal sealed class LoadedApplication : BootstrapperApplication
    {
        protected override void Run()
        {
        }
    }

    /// <summary>
    /// BurnBundleInitializer keeps one bundle per bundle type, so each test uses its own type.
    /// </summary>
    public class TestBundle<TTest> : Bundle
    {
        public TestBundle(string id, string displayName, SetupVersion version, string upgradeCode, List<Package> packages, RelatedBundleInfo relatedBundle)
            : base(id, displayName, version, upgradeCode, packages, relatedBundle)
        {
        }
    }

    public class SqlInstallerTests
    {
        private class Succeeds { }

        private readonly BurnEngineStandIn _engine;
        private readonly List<string> _progress = new List<string>();

        public SqlInstallerTests()
        {
            var folder = Path.Combine(Path.GetTempPath(), "sql-setup-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var data = Path.Combine(Path.GetDirectoryName(typeof(SqlInstallerTests).Assembly.Location), "BootstrapperApplicationData.xml");
            _engine = new BurnEngineStandIn(data, new Version(1, 0, 0, 0), folder);
            // The managed bootstrapper application runs, so its prerequisite is installed.
            _engine.InstalledPackages.Add("NetFx48Web");
        }

        /// <summary>
        /// As the progress page does: the bundle from the engine, the installer for SQL Server 2022,
        /// requested states, then Install and wait for InstallCompleted.
        /// </summary>
        private InstallCompletedEventArgs InstallSql2022<TTest>()
        {
            var ba = new LoadedApplication();
            _engine.Load(ba, LaunchAction.Install, Display.Full);
            var context = new BurnContext(ba);
            var bundle = new BurnBundleInitializer<TestBundle<TTest>>(context, null).GetBundle();

            var installer = new SqlInstaller(context, bundle, null, IntPtr.Zero, new SQL2022_64(bundle));
            installer.CacheProgressChanged += (s, e) => _progress.Add("cache " + e.PackageId);
            installer.InstallProgressChanged += (s, e) => _progress.Add($"install {e.PackageId} {e.OverallProgress}");
            InstallCompletedEventArgs result = null;
            var completed = new ManualResetEventSlim(false);
            installer.InstallCompleted += (s, e) => { result = e; completed.Set(); };

            installer.SetRequestedStates();
            Assert.Equal(new[] { "SQL2022_64", "SQL2022_CU7_64" },
                bundle.Packages.Where(p => p.RequestState == VELVAVIKInstallState.Present).Select(p => p.Id));

            installer.Install();
            Assert.True(completed.Wait(TimeSpan.FromSeconds(20)));
            return result;
        }

        [Fact]
        public void Install_Sql2022_InstallsItWithItsCumulativeUpdateOnly()
        {
            var result = InstallSql2022<Succeeds>();

            Assert.Equal(InstallResult.Succeeded, result.Result);
            Assert.Null(result.Exception);
            Assert.Equal(new[] { "NetFx48Web", "SQL2022_64", "SQL2022_CU7_64" }, _engine.InstalledPackages.OrderBy(p => p));
            Assert.Contains("cache SQL2022_64", _progress);
            Assert.Contains("cache SQL2022_CU7_64", _progress);
            Assert.Contains("install SQL2022_CU7_64 100", _progress);
            Assert.DoesNotContain(_progress, p => p.Contains("SQL2019_64") || p.Contains("SQL2016_SP2_64") || p.Contains("SQL2017_64"));
        }
    }
}
