using System;
using System.Collections.Generic;
using System.IO;
using BurnEngine.Stub;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using VELVAVIK.Setup.Bootstrapper.Burn;
using VELVAVIK.Setup.Bootstrapper.Core;

// This test assembly is the application host the test configuration (App.config) names.
[assembly: AppHost(typeof(VELVAVIK.Setup.Bootstrapper.Burn.Tests.TestHost), "Main", "VELVAVIK.Setup.Bootstrapper.Burn.Tests")]

namespace VELVAVIK.Setup.Bootstrapper.Burn.Tests
{
    /// <summary>
    /// The host the bootstrapper application starts; each test says what Main does.
    /// </summary>
    public class TestHost
    {
        public static Action<BurnContext, string[]> OnMain;

        private readonly BurnContext _context;

        public TestHost(BurnContext context)
        {
            _context = context;
        }

        public void Main(string[] args) => OnMain(_context, args);
    }

    /// <summary>
    /// A bootstrapper application that is loaded but not run, for driving the Burn layer directly.
    /// </summary>
    internal sealed class LoadedApplication : BootstrapperApplication
    {
        protected override void Run()
        {
        }
    }

    /// <summary>
    /// BurnBundleInitializer keeps one bundle per bundle type, so each test class uses its own.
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
        public static readonly Version BundleVersion = new Version(2, 1, 0, 0);

        public static BurnEngineStandIn CreateEngine()
        {
            var folder = Path.Combine(Path.GetTempPath(), "burn-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var data = Path.Combine(Path.GetDirectoryName(typeof(TestBurn).Assembly.Location), "BootstrapperApplicationData.xml");
            return new BurnEngineStandIn(data, BundleVersion, folder);
        }

        public static BurnContext Load(BurnEngineStandIn engine)
        {
            var ba = new LoadedApplication();
            engine.Load(ba, LaunchAction.Install, Display.Full);
            return new BurnContext(ba);
        }
    }
}
