using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using BurnEngine.Stub;
using VELVAVIK.Setup.Bootstrapper.Burn;
using VELVAVIK.Setup.Bootstrapper.Core;
using VELVAVIK.Setup.Sql.WPF.Installer;
using VELVAVIK.Setup.Sql.WPF.Service;
using Xunit;

namespace VELVAVIK.Setup.Sql.WPF.Tests
{
    public class SqlInstallerTests
    {
        /// <summary>
        /// xUnit creates a new instance per test, so each test gets a fresh engine and temp folder.
        /// </summary>
        private readonly BurnEngineStandIn _engine = TestBurn.CreateEngine();
        private readonly List<string> _progress = new List<string>();

        /// <summary>
        /// As the progress page does: the bundle from the engine, the installer for SQL Server 2022,
        /// requested states, then Install and wait for InstallCompleted.
        /// </summary>
        private InstallCompletedEventArgs InstallSql2022()
        {
            var context = TestBurn.Load(_engine);
            // The bundle type is keyed by this test class, because the initializer keeps one
            // bundle per bundle type.
            var bundle = new BurnBundleInitializer<TestBundle<SqlInstallerTests>>(context, null).GetBundle();

            // The edition passed last decides which packages the installer requests.
            var installer = new SqlInstaller(context, bundle, null, IntPtr.Zero, new SQL2022_64(bundle));
            installer.CacheProgressChanged += (s, e) => _progress.Add("cache " + e.PackageId);
            installer.InstallProgressChanged += (s, e) => _progress.Add($"install {e.PackageId} {e.OverallProgress}");
            InstallCompletedEventArgs result = null;
            var completed = new ManualResetEventSlim(false);
            installer.InstallCompleted += (s, e) => { result = e; completed.Set(); };

            // Requested states must be set before Install. Exactly the edition and its update end
            // up Present.
            installer.SetRequestedStates();
            Assert.Equal(new[] { "SQL2022_64", "SQL2022_CU7_64" },
                bundle.Packages.Where(p => p.RequestState == VELVAVIKInstallState.Present).Select(p => p.Id));

            installer.Install();
            // Wait returns false on timeout, so a stuck install fails the test instead of hanging
            // it.
            Assert.True(completed.Wait(TimeSpan.FromSeconds(20)));
            return result;
        }

        [Fact]
        public void Install_Sql2022_InstallsItWithItsCumulativeUpdateOnly()
        {
            var result = InstallSql2022();

            Assert.Equal(InstallResult.Succeeded, result.Result);
            Assert.Null(result.Exception);
            // Sorted, because the install order is not what is checked here. NetFx48Web was
            // installed by CreateEngine.
            Assert.Equal(new[] { "NetFx48Web", "SQL2022_64", "SQL2022_CU7_64" }, _engine.InstalledPackages.OrderBy(p => p));
            Assert.Contains("cache SQL2022_64", _progress);
            Assert.Contains("cache SQL2022_CU7_64", _progress);
            // The update's last progress report is 100 percent overall.
            Assert.Contains("install SQL2022_CU7_64 100", _progress);
            // No other edition is cached or installed.
            Assert.DoesNotContain(_progress, p => p.Contains("SQL2019_64") || p.Contains("SQL2016_SP2_64") || p.Contains("SQL2017_64"));
        }
    }
}
