using System.Linq;
using VELVAVIK.Setup.Bootstrapper.Core;
using Xunit;

namespace VELVAVIK.Setup.Bootstrapper.Burn.Tests
{
    public class BurnPlannerTests
    {
        [Fact]
        public void Plan_HandsTheRequestedStatesToBurn_AndReadsTheFeatureActionsFromTheLog()
        {
            var engine = TestBurn.CreateEngine();
            engine.InstalledPackages.Add("VelvavikDb");
            engine.InstalledFeatures.Add("VelvavikDb/Main");
            var context = TestBurn.Load(engine);
            var bundle = new BurnBundleInitializer<TestBundle<BurnPlannerTests>>(context, null).GetBundle();
            var sql = bundle.Packages.First(p => p.Id == "SqlExpress");
            var db = (MsiPackage)bundle.Packages.First(p => p.Id == "VelvavikDb");
            var main = db.GetFeature("Main");
            var scripts = db.GetFeature("Scripts");
            sql.RequestState = VELVAVIKInstallState.Present;
            db.RequestState = VELVAVIKInstallState.Present;
            main.RequestState = VELVAVIKInstallState.Absent;
            scripts.RequestState = VELVAVIKInstallState.Present;

            new BurnPlanner(context).Plan(bundle);

            Assert.Equal(ExecutionAction.Install, sql.ExecutionAction);
            // VelvavikDb is installed and stays Present while its features change, and the planner
            // reports that as Modify, not Install.
            Assert.Equal(ExecutionAction.Modify, db.ExecutionAction);
            Assert.Equal(ExecutionAction.Uninstall, main.ExecutionAction);
            Assert.Equal(ExecutionAction.AddLocal, scripts.ExecutionAction);
        }
    }
}
