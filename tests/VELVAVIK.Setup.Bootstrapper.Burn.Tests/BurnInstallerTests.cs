using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using BurnEngine.Stub;
using VELVAVIK.Setup.Bootstrapper.Core;
using Xunit;

namespace VELVAVIK.Setup.Bootstrapper.Burn.Tests
{
    public class BurnInstallerTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test starts with its own engine and
        /// temporary folder.
        /// </summary>
        private readonly BurnEngineStandIn _engine = TestBurn.CreateEngine();
        private readonly BurnInstaller _installer;
        /// <summary>
        /// Filled by the handlers as 'cache &lt;id&gt;' or 'install &lt;id&gt; &lt;progress&gt;',
        /// with ' rollback' added for rollback progress.
        /// </summary>
        private readonly List<string> _progress = new List<string>();
        private readonly ManualResetEventSlim _completed = new ManualResetEventSlim(false);
        /// <summary>
        /// Written by the InstallCompleted handler before _completed is set, so it holds the final
        /// result once the wait returns.
        /// </summary>
        private InstallCompletedEventArgs _result;

        public BurnInstallerTests()
        {
            // The managed bootstrapper application runs, so its prerequisite is installed.
            _engine.InstalledPackages.Add("NetFx48Web");
            var context = TestBurn.Load(_engine);
            var bundle = new Bundle("{6A3C1E52-2B7F-4C1D-9E8A-1F2B3C4D5E6F}", "VELVAVIK SQL Setup", new SetupVersion("2.1.0.0"), null,
                new List<Package>
                {
                    new ExePackage("SqlExpress", "Microsoft SQL Server Express", VELVAVIKInstallState.Absent, null, null, true, false, "SQLEXPR_x64.exe", false, null, ""),
                    new MsiPackage("VelvavikDb", "VELVAVIK Datenbank", VELVAVIKInstallState.Absent, null, null, true, false, "VelvavikDb.msi", true, null, "",
                        new List<Feature> { new Feature("Main", "Datenbank", VELVAVIKInstallState.Absent, null, null, false, false, new List<Feature>()) }),
                }, null) { Action = InstallAction.Install };
            // GetItems includes features as well as packages, so Main is requested Present along
            // with both packages.
            foreach (var item in bundle.GetItems())
            {
                item.RequestState = VELVAVIKInstallState.Present;
            }
            _installer = new BurnInstaller(context, bundle);
            _installer.CacheProgressChanged += (s, e) => _progress.Add("cache " + e.PackageId);
            _installer.InstallProgressChanged += (s, e) => _progress.Add($"install {e.PackageId} {e.OverallProgress}{(e.IsRollback ? " rollback" : "")}");
            _installer.InstallCompleted += (s, e) => { _result = e; _completed.Set(); };
        }

        /// <summary>
        /// Waits up to 20 seconds for InstallCompleted, so a run that never completes fails the
        /// test. IsCompleted must already be true once the event has fired.
        /// </summary>
        private InstallCompletedEventArgs Install()
        {
            _installer.Install();
            Assert.True(_completed.Wait(TimeSpan.FromSeconds(20)));
            Assert.True(_installer.IsCompleted);
            return _result;
        }

        [Fact]
        public void Install_ReportsProgress_AndSucceeds()
        {
            var result = Install();

            Assert.Equal(InstallResult.Succeeded, result.Result);
            Assert.Null(result.Exception);
            Assert.Contains("cache SqlExpress", _progress);
            Assert.Contains("cache VelvavikDb", _progress);
            Assert.Contains("install VelvavikDb 100", _progress);
            // Sorted because the comparison is made in sequence order. The prerequisite registered
            // in the constructor stays next to the two packages just installed.
            Assert.Equal(new[] { "NetFx48Web", "SqlExpress", "VelvavikDb" }, _engine.InstalledPackages.OrderBy(p => p));
            Assert.Contains("VelvavikDb/Main", _engine.InstalledFeatures);
        }

        [Fact]
        public void Install_WhenAPackageFails_RollsBackAndFailsWithThePackageError()
        {
            // VelvavikDb is listed after SqlExpress, so its failure also means SqlExpress must be
            // rolled back, as the final assert shows.
            _engine.FailingPackages.Add("VelvavikDb");
            bool rolledBack = false;
            _installer.Rollback += (s, e) => rolledBack = true;

            var result = Install();

            Assert.Equal(InstallResult.Failed, result.Result);
            // The failure carries several errors together: the raw Burn error and a package error
            // with the message BurnExceptionFactory gives for it.
            var errors = Assert.IsType<AggregateException>(result.Exception).InnerExceptions;
            Assert.Contains(errors, e => e is BurnErrorException);
            Assert.Equal("Das Paket 'VELVAVIK Datenbank' konnte nicht installiert werden.",
                Assert.Single(errors.OfType<PackageInstallationException>()).Message);
            Assert.True(rolledBack);
            Assert.Equal(new[] { "NetFx48Web" }, _engine.InstalledPackages);
        }

        [Fact]
        public void Cancel_WhileInstalling_EndsCancelled()
        {
            // Hooked into cache progress so the cancel comes while the run is under way, before
            // any package is installed.
            _installer.CacheProgressChanged += (s, e) =>
            {
                // The installer takes a cancel request once Install has handed the apply to Burn.
                SpinWait.SpinUntil(() => _installer.IsBusy, TimeSpan.FromSeconds(10));
                // Cancel returns false at this point, yet the request still takes effect, as the
                // Cancelled result below shows.
                Assert.False(_installer.Cancel());
            };

            var result = Install();

            Assert.Equal(InstallResult.Cancelled, result.Result);
            Assert.IsType<UserCanceledException>(result.Exception);
            // Only the prerequisite remains, so the cancelled run left no package of the bundle
            // installed.
            Assert.Equal(new[] { "NetFx48Web" }, _engine.InstalledPackages);
        }
    }
}
