using System;
using System.Threading;
using BurnEngine.Stub;
using VELVAVIK.Setup.Bootstrapper.Burn;
using VELVAVIK.Setup.Bootstrapper.Core;
using VELVAVIK.Setup.Bootstrapper.Core.UI;
using VELVAVIK.Setup.Sql.WPF.Service;
using VELVAVIK.Setup.Sql.WPF.ViewModel;
using VELVAVIK.Setup.Sql.WPF.ViewObject;
using Xunit;

namespace VELVAVIK.Setup.Sql.WPF.Tests
{
    /// <summary>
    /// The wizard from the welcome page's install to the page the result leads to, with the page
    /// loads the views would trigger.
    /// </summary>
    public class WizardFlowTests
    {
        /// <summary>
        /// Succeeds, Fails and LoadsAgain give each test a distinct TestBundle&lt;TTest&gt;.
        /// </summary>
        private class Succeeds { }
        private class Fails { }
        private class LoadsAgain { }

        /// <summary>
        /// A fresh engine per test instance, with only NetFx48Web installed.
        /// </summary>
        private readonly BurnEngineStandIn _engine = TestBurn.CreateEngine();

        /// <summary>
        /// Selects 2022 and installs it, then simulates the progress view being loaded. It returns
        /// once the page has moved away from the progress page, within 20 seconds.
        /// </summary>
        private WizardViewModel InstallSql2022<TTest>()
        {
            var context = TestBurn.Load(_engine);
            var bundle = new BurnBundleInitializer<TestBundle<TTest>>(context, null).GetBundle();
            var wizard = new WizardViewModel(context, bundle, new BurnInfoService(context), new BurnLogger(context));
            Assert.Same(wizard.WelcomePageViewModel, wizard.SelectedPage);

            wizard.WelcomePageViewModel.SelectedSqlServer = new SqlServerVO(new SQL2022_64(bundle));
            wizard.WelcomePageViewModel.InstallCommand.Execute(null);
            Assert.Same(wizard.ProgressPageViewModel, wizard.SelectedPage);

            // SpinUntil polls until the selected page changes and returns false on timeout, which
            // fails the assertion.
            wizard.ProgressPageViewModel.ViewLoadedCommand.Execute(true);
            Assert.True(SpinWait.SpinUntil(() => wizard.SelectedPage != wizard.ProgressPageViewModel, TimeSpan.FromSeconds(20)));
            return wizard;
        }

        [Fact]
        public void Install_WhenItSucceeds_ShowsTheFinishedPage()
        {
            var wizard = InstallSql2022<Succeeds>();

            Assert.Same(wizard.FinishedPageViewModel, wizard.SelectedPage);
            Assert.True(wizard.FinishedPageViewModel.Success);
            Assert.Equal("Microsoft SQL Server wurde erfolgreich installiert.", wizard.FinishedPageViewModel.Header);
            Assert.Contains("SQL2022_64", _engine.InstalledPackages);
        }

        [Fact]
        public void Install_WhenItFails_ShowsTheErrorOnTheErrorPage()
        {
            // The engine fails this package, so the install ends with an error.
            _engine.FailingPackages.Add("SQL2022_64");

            var wizard = InstallSql2022<Fails>();

            Assert.Same(wizard.ErrorPageViewModel, wizard.SelectedPage);
            Assert.False(string.IsNullOrEmpty(wizard.ErrorPageViewModel.ErrorText));
            Assert.False(wizard.ErrorPageViewModel.LogsVisible);
            // Nothing beyond the prerequisite was installed.
            Assert.Equal(new[] { "NetFx48Web" }, _engine.InstalledPackages);
            // The e-mail with the logs carries the shown error.
            Assert.Equal(wizard.ErrorPageViewModel.ErrorText, Assert.Single(wizard.ErrorPageViewModel.ResultMessages).Message);
        }

        [Fact]
        public void Install_WhenTheProgressViewLoadsAgain_DoesNotInstallAgain()
        {
            // The first run fails. The failure is then cleared, so a second install would succeed
            // and show up in InstalledPackages.
            _engine.FailingPackages.Add("SQL2022_64");
            var wizard = InstallSql2022<LoadsAgain>();
            Assert.Same(wizard.ErrorPageViewModel, wizard.SelectedPage);
            _engine.FailingPackages.Clear();

            wizard.ProgressPageViewModel.ViewLoadedCommand.Execute(false);

            // SpinUntil must time out: the wizard stays on the error page for the full three
            // seconds.
            Assert.False(SpinWait.SpinUntil(() => wizard.SelectedPage != wizard.ErrorPageViewModel, TimeSpan.FromSeconds(3)));
            Assert.Equal(new[] { "NetFx48Web" }, _engine.InstalledPackages);
        }
    }
}
