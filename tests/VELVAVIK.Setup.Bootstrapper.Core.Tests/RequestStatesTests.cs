/*
 * Checks how request states are set on a bundle. RequestStatesDefaultsService picks defaults from
 * the install action and the always-required flag. RequestStatesAdoptService takes states from a
 * SimpleBundle or from an InstallTemplate string. Every test uses the fixed tree from
 * CreateBundle, so rows and asserts refer to items by id. Adopting a SimpleBundle can raise and
 * lower states but refuses Absent for an always-required item. Adopting a template only raises the
 * items it names, and a template built from a SimpleBundle lists its Present items.
 */
using System.Collections.Generic;
using System.Linq;
using VELVAVIK.Setup.Bootstrapper.Core.Modules;
using Xunit;
using S = VELVAVIK.Setup.Bootstrapper.Core.VELVAVIKInstallState;

namespace VELVAVIK.Setup.Bootstrapper.Core.Tests
{
    public class RequestStatesTests
    {
        /// <summary>
        /// A subclass that only passes through to InstallTemplate's string and SimpleBundle
        /// constructors.
        /// </summary>
        private class Template : InstallTemplate
        {
            public Template(string source) : base(source) { }
            public Template(SimpleBundle simpleBundle) : base(simpleBundle) { }
        }

        /// <summary>
        /// Main (installed MSI) with features Core (always required, not installed), Extra (installed)
        /// and Opt (not installed); Tool (always required, not installed); Addon (state unknown).
        /// </summary>
        private static Bundle CreateBundle(InstallAction action)
        {
            var version = new SetupVersion("1.0.0");
            var features = new List<Feature>
            {
                new Feature("Core", "Kern", S.Absent, version, null, true, false, new List<Feature>
                {
                    new Feature("Extra", "Extra", S.Present, version, version, false, false, new List<Feature>()),
                }),
                new Feature("Opt", "Optional", S.Absent, version, null, false, false, new List<Feature>()),
            };
            var packages = new List<Package>
            {
                new MsiPackage("Main", "Hauptprogramm", S.Present, version, version, true, false, "main.msi", true, null, "", features),
                new ExePackage("Tool", "Werkzeug", S.Absent, version, null, true, true, "tool.exe", true, null, ""),
                new ExePackage("Addon", "Erweiterung", S.Unknown, version, null, true, false, "addon.exe", false, "https://downloads.vendor.example/addon.exe", ""),
            };
            return new Bundle("Bundle", "Setup", version, "{00000000-0000-0000-0000-000000000001}", packages, null) { Action = action };
        }

        /// <summary>
        /// Single throws when an id is missing or appears twice, so a wrong id fails the test
        /// instead of reading another item.
        /// </summary>
        private static S StateOf(Bundle bundle, string id) => bundle.GetItems().Single(i => i.Id == id).RequestState;

        /// <summary>
        /// Reading the rows: items that are installed (Main, Extra) or always required (Core, Tool)
        /// get Present for every action except Uninstall, which requests Absent for all. Opt, not
        /// installed, stays Absent. Addon, whose state is Unknown, gets Absent on Install but stays
        /// Unknown on Modify and Reinstall.
        /// </summary>
        [Theory]
        //                                   Main        Core       Extra      Opt        Tool       Addon
        [InlineData(InstallAction.Install,   S.Present, S.Present, S.Present, S.Absent, S.Present, S.Absent)]
        [InlineData(InstallAction.Modify,    S.Present, S.Present, S.Present, S.Absent, S.Present, S.Unknown)]
        [InlineData(InstallAction.Reinstall, S.Present, S.Present, S.Present, S.Absent, S.Present, S.Unknown)]
        [InlineData(InstallAction.Uninstall, S.Absent,  S.Absent,  S.Absent,  S.Absent, S.Absent,  S.Absent)]
        public void SetDefaultStates_DependsOnActionAndAlwaysRequired(InstallAction action, S main, S core, S extra, S opt, S tool, S addon)
        {
            Bundle bundle = CreateBundle(action);

            new RequestStatesDefaultsService(bundle).SetDefaultStates();

            // Compared as numbers, as Mono hands enum theory arguments over as boxed integers.
            Assert.Equal(new[] { main, core, extra, opt, tool, addon }.Select(s => (int)s).ToArray(),
                new[] { "Main", "Core", "Extra", "Opt", "Tool", "Addon" }.Select(id => (int)StateOf(bundle, id)).ToArray());
        }

        [Fact]
        public void AdoptSimpleBundle_MatchedPackagesTakeStatesAndUnlistedFeaturesAreDeselected()
        {
            Bundle bundle = CreateBundle(InstallAction.Modify);
            // Defaults are set first, so the asserts below show what the adopt step changed.
            new RequestStatesDefaultsService(bundle).SetDefaultStates();
            // Opt is nested under Core here, though it is Core's sibling in the bundle, and Extra
            // is not listed at all.
            var simple = new SimpleBundle(new List<SimplePackage>
            {
                new SimpleMsiPackage("Main", S.Present, new List<SimpleFeature>
                {
                    new SimpleFeature("Core", S.Present, new List<SimpleFeature> { new SimpleFeature("Opt", S.Present, new List<SimpleFeature>()) }),
                }),
                new SimplePackage("Addon", S.Present),
            });

            new RequestStatesAdoptService(bundle).AdoptRequestStates(simple);

            // Opt still gets Present despite its different place in the tree, so features are
            // matched by id.
            Assert.Equal(S.Present, StateOf(bundle, "Opt"));
            // Extra is installed and defaulted to Present, but the simple bundle leaves it out, so
            // it is deselected.
            Assert.Equal(S.Absent, StateOf(bundle, "Extra"));
            Assert.Equal(S.Present, StateOf(bundle, "Addon"));
            // Tool does not appear in the simple bundle and keeps Present, its default as an
            // always-required package.
            Assert.Equal(S.Present, StateOf(bundle, "Tool"));
        }

        [Fact]
        public void AdoptSimpleBundle_AbsentForAlwaysRequiredItem_IsRefused()
        {
            Bundle bundle = CreateBundle(InstallAction.Install);
            // Tool is always required, so a request for Absent must throw rather than be adopted.
            var simple = new SimpleBundle(new List<SimplePackage> { new SimplePackage("Tool", S.Absent) });

            Assert.Throws<RequestStateCannotBeAbsentException>(() => new RequestStatesAdoptService(bundle).AdoptRequestStates(simple));
        }

        [Fact]
        public void AdoptTemplate_RaisesListedItemsToPresentOnly()
        {
            Bundle bundle = CreateBundle(InstallAction.Install);
            new RequestStatesDefaultsService(bundle).SetDefaultStates();

            // Trace: ' opt ' is trimmed and matched to Opt without regard to case, and 'ADDON'
            // matches Addon. The empty entry and 'Unknown', which names no item, change nothing
            // and do not throw.
            new RequestStatesAdoptService(bundle).AdoptRequestStates(new Template(" opt ;ADDON;;Unknown"));

            Assert.Equal(S.Present, StateOf(bundle, "Opt"));
            Assert.Equal(S.Present, StateOf(bundle, "Addon"));
            // Extra is not in the template and keeps its default Present, because a template only
            // raises states.
            Assert.Equal(S.Present, StateOf(bundle, "Extra"));
        }

        [Fact]
        public void TemplateFromSimpleBundle_HoldsPresentItemsOnly()
        {
            var simple = new SimpleBundle(new List<SimplePackage>
            {
                new SimpleMsiPackage("Main", S.Present, new List<SimpleFeature>
                {
                    new SimpleFeature("Core", S.Present, new List<SimpleFeature> { new SimpleFeature("Extra", S.Absent, new List<SimpleFeature>()) }),
                    new SimpleFeature("Opt", S.Present, new List<SimpleFeature>()),
                }),
                new SimplePackage("Tool", S.Absent),
            });

            // Extra and Tool are Absent, so they are left out. The remaining ids are joined with
            // ';' in tree order, parent before child.
            Assert.Equal("Main;Core;Opt", new Template(simple).ToString());
        }
    }
}
