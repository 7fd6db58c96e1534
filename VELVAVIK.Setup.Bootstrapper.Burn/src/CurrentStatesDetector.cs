using System.Linq;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace VELVAVIK.Setup.Bootstrapper.Burn
{
    /*
     * This detector sets the current state of each package and feature from the states the
     * engine detected.
     */
    internal class CurrentStatesDetector : DetectorBase
    {
        public override void DetectPackageComplete(DetectPackageCompleteEventArgs e)
        {
            // Packages not present in Packages (e.g. prerequisites) are ignored.
            var package = Packages.FirstOrDefault(p => p.Package == e.PackageId);
            if (package != null)
            {
                package.CurrentState = e.State.ToVELVAVIKInstallState();
            }
        }

        public override void DetectMsiFeature(DetectMsiFeatureEventArgs e)
        {
            // Feature ids are unique only within their package.
            var feature = Features.FirstOrDefault(f => f.Package == e.PackageId && f.Feature == e.FeatureId);
            if (feature != null)
            {
                feature.CurrentState = e.State.ToVELVAVIKInstallState();
            }
        }
    }
}
