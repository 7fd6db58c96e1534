using System;
using System.Collections.Generic;
using System.IO;
using BurnEngine.Stub;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using VELVAVIK.Setup.Bootstrapper.Burn;
using VELVAVIK.Setup.Bootstrapper.Core;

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

    internal static class TestBurn
    {
        public static BurnEngineStandIn CreateEngine()
        {
            var folder = Path.Combine(Path.GetTempPath(), "sql-setup-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var data = Path.Combine(Path.GetDirectoryName(typeof(TestBurn).Assembly.Location), "BootstrapperApplicationData.xml");
            var engine = new BurnEngineStandIn(data, new Version(1, 0, 0, 0), folder);
            // The managed bootstrapper application runs, so its prerequisite is installed.
            engine.InstalledPackages.Add("NetFx48Web");
            return engine;
        }

        public static BurnContext Load(BurnEngineStandIn engine)
        {
            var ba = new LoadedApplication();
            engine.Load(ba, LaunchAction.Install, Display.Full);
            return new BurnContext(ba);
        }
    }
}
