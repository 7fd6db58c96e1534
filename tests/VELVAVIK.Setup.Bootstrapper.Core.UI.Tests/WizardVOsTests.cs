/*
 * Tests the view objects that wrap installable models for the wizard: ExePackageVO, PackageVO and
 * FeatureVO. Helpers build models with a chosen state, uninstall flag and always-required flag,
 * and record PropertyChanged names. The tests check that a change of RequestState reaches the
 * model and raises its notifications once, that IsEnabled follows the always-required flag, the
 * uninstall flag and install requirements, and that a disabled feature disables its whole subtree.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace VELVAVIK.Setup.Bootstrapper.Core.UI.Tests
{
    public class WizardVOsTests
    {
        /// <summary>
        /// A requirement whose result and message each test sets directly.
        /// </summary>
        private class Requirement : IInstallRequirement
        {
            public bool Fulfilled;

            public string Message { get; set; }

            public bool IsFulfilled()
            {
                return Fulfilled;
            }
        }

        /// <summary>
        /// Only the state, the uninstall flag and the always-required flag vary; the other
        /// constructor arguments are fixed.
        /// </summary>
        private static ExePackage CreateExe(VELVAVIKInstallState currentState = VELVAVIKInstallState.Absent, bool canUninstall = true, bool isAlwaysRequired = false)
        {
            return new ExePackage("Exe", "Programm", currentState, null, null, canUninstall, isAlwaysRequired, "setup.exe", true, null, null);
        }

        /// <summary>
        /// Child features come in as params and are copied into the new feature's list.
        /// </summary>
        private static Feature CreateFeature(string id, bool isAlwaysRequired = false, params Feature[] features)
        {
            return new Feature(id, id, VELVAVIKInstallState.Absent, null, null, isAlwaysRequired, false, features.ToList());
        }

        /// <summary>
        /// Returns the live list, which fills in the order the events are raised.
        /// </summary>
        private static List<string> RecordPropertyChanges(InstallableItemVO vo)
        {
            var names = new List<string>();
            vo.PropertyChanged += (s, e) => names.Add(e.PropertyName);
            return names;
        }

        [Fact]
        public void RequestState_Change_WritesModelRefreshesActionTextAndNotifiesOnce()
        {
            var model = CreateExe();
            model.ExecutionAction = ExecutionAction.Install;
            var vo = new ExePackageVO(model);
            var changes = RecordPropertyChanges(vo);

            // The second assignment uses the same value, so it must neither write anything nor
            // raise anything.
            vo.RequestState = VELVAVIKInstallState.Present;
            vo.RequestState = VELVAVIKInstallState.Present;

            Assert.Equal(VELVAVIKInstallState.Present, model.RequestState);
            // The Install action is displayed as "(Installieren)".
            Assert.Equal("(Installieren)", vo.ActionText);
            // ActionText is raised before RequestState, and each is raised exactly once.
            Assert.Equal(new[] { "ActionText", "RequestState" }, changes);
        }

        [Fact]
        public void RefreshActionText_ActionWithoutDisplayName_IsEmpty()
        {
            var model = CreateExe();
            var vo = new ExePackageVO(model);
            // The refresh with Uninstall comes first and the one with None second, so the
            // assertion shows that None leaves an empty text whatever the earlier refresh set.
            model.ExecutionAction = ExecutionAction.Uninstall;
            vo.RefreshActionText();

            model.ExecutionAction = ExecutionAction.None;
            vo.RefreshActionText();

            Assert.Equal(string.Empty, vo.ActionText);
        }

        [Fact]
        public void AlwaysRequired_IsDisabledAndCannotBeDeselected()
        {
            var vo = new ExePackageVO(CreateExe(isAlwaysRequired: true));
            var changes = RecordPropertyChanges(vo);

            Assert.False(vo.IsEnabled);
            // Setting Absent on an always-required item throws, and nothing is raised beforehand.
            Assert.Throws<RequestStateCannotBeAbsentException>(() => vo.RequestState = VELVAVIKInstallState.Absent);
            Assert.Empty(changes);
        }

        /// <summary>
        /// A present package that cannot be uninstalled is disabled. A present package that can be
        /// uninstalled is enabled. An absent package is enabled.
        /// </summary>
        [Theory]
        [InlineData(VELVAVIKInstallState.Present, false, false)]
        [InlineData(VELVAVIKInstallState.Present, true, true)]
        [InlineData(VELVAVIKInstallState.Absent, false, true)]
        public void IsEnabled_PresentPackageThatCannotBeUninstalled_IsDisabled(VELVAVIKInstallState currentState, bool canUninstall, bool expected)
        {
            var model = CreateExe(currentState, canUninstall);

            Assert.Equal(expected, new PackageVO(model).IsEnabled);
            // PackageVO and ExePackageVO must agree on the same model.
            Assert.Equal(expected, new ExePackageVO(model).IsEnabled);
        }

        [Fact]
        public void IsEnabled_UnmetRequirement_DisablesAndShowsItsMessage()
        {
            var model = CreateExe();
            model.InstallRequirements.Add(new Requirement { Fulfilled = true, Message = "erfüllt" });
            // Only the unfulfilled requirement counts, and its message is the one shown.
            model.InstallRequirements.Add(new Requirement { Fulfilled = false, Message = "Windows 10 wird benötigt." });
            var vo = new ExePackageVO(model);

            Assert.False(vo.IsEnabled);
            Assert.True(vo.RequirementNotFulfilled);
            Assert.Equal("Windows 10 wird benötigt.", vo.RequirementNotFulfilledText);
        }

        [Fact]
        public void FeatureVO_BuildsChildTree_ChildOfDisabledParentIsDisabled()
        {
            // Builds the tree A (always required), then B, then C.
            var grandChild = CreateFeature("C");
            var child = CreateFeature("B", false, grandChild);
            var root = new FeatureVO(CreateFeature("A", true, child));

            var all = root.GetAllFeatures().ToList();

            // GetAllFeatures lists the descendants depth first and leaves out the root: B, then C.
            Assert.Equal(new[] { "B", "C" }, all.Select(f => f.Id));
            Assert.False(root.IsEnabled);
            Assert.False(all[0].IsEnabled);
            Assert.False(all[1].IsEnabled);
            // Wrapped on its own, without the required parent, B leaves C enabled. The disabling
            // therefore comes from the parent chain.
            Assert.True(new FeatureVO(child).Features.Single().IsEnabled);
        }
    }
}
