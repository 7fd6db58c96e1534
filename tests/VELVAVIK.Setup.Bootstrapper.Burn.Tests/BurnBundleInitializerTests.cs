using System;
using System.Linq;
using BurnEngine.Stub;
using VELVAVIK.Setup.Bootstrapper.Core;
using Xunit;

namespace VELVAVIK.Setup.Bootstrapper.Burn.Tests
{
    public class BurnBundleInitializerTests
    {
        /// <summary>
        /// Registered on the engine as an installed related bundle and expected back as the
        /// bundle's RelatedBundle.ProductCode.
        /// </summary>
        private const string InstalledBundleId = "{3B0C8D1E-7A4F-4E2B-9C6D-5E4F3A2B1C0D}";

        [Fact]
        public void GetBundle_BuildsPackagesFeatureTreeRelatedBundleAndInstallAction()
        {
            var engine = TestBurn.CreateEngine();
            engine.InstalledPackages.Add("VelvavikDb");
            engine.InstalledFeatures.Add("VelvavikDb/Main");
            engine.RelatedBundles.Add(new BurnEngineStandIn.RelatedBundle { Id = InstalledBundleId, Version = TestBurn.BundleVersion });
            var context = TestBurn.Load(engine);

            // The test class is the type argument, so this test gets its own TestBundle type and
            // not one kept from another test class. AllowSameVersionUpgrades lets an equal-version
            // related bundle count as an upgrade.
            var bundle = new BurnBundleInitializer<TestBundle<BurnBundleInitializerTests>>(context, null) { AllowSameVersionUpgrades = true }.GetBundle();

            // The prerequisite package is left out.
            Assert.Equal(new[] { "SqlExpress", "VelvavikDb" }, bundle.Packages.Select(p => p.Id));
            Assert.Equal("VELVAVIK SQL Setup", bundle.DisplayName);
            Assert.Equal(VELVAVIKInstallState.Absent, bundle.Packages.First().CurrentState);
            var db = Assert.IsType<MsiPackage>(bundle.Packages.Last());
            Assert.Equal(VELVAVIKInstallState.Present, db.CurrentState);
            var main = Assert.Single(db.Features);
            Assert.Equal(("Main", "Datenbank", VELVAVIKInstallState.Present), (main.Id, main.DisplayName, main.CurrentState));
            var scripts = Assert.Single(main.Features);
            // Scripts is a child of Main and was not registered as installed, so it stays Absent
            // even though its parent is Present.
            Assert.Equal(("Scripts", VELVAVIKInstallState.Absent), (scripts.Id, scripts.CurrentState));

            // The same version is installed: a same-version upgrade, run as a reinstall.
            Assert.Equal(InstalledBundleId, bundle.RelatedBundle.ProductCode);
            Assert.Equal(BundleRelationType.Upgrade, bundle.RelatedBundle.RelationType);
            Assert.Equal(RelatedBundleOperation.Install, bundle.RelatedBundle.Operation);
            Assert.Equal(InstallAction.Reinstall, bundle.Action);
        }
    }
}
