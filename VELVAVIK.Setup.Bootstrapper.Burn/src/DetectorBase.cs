using System.Collections.Generic;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace VELVAVIK.Setup.Bootstrapper.Burn
{
    /*
     * Base of the detectors the DetectionController hands each detect event to. A detector
     * fills in the package and feature templates it is given; events it has no use for stay
     * no-ops.
     */
    internal abstract class DetectorBase
    {
        public List<PackageTemplate> Packages { get; set; } = new List<PackageTemplate>();

        /// <summary>
        /// Still the flat list: detection runs before the feature tree is built.
        /// </summary>
        public List<FeatureTemplate> Features { get; set; } = new List<FeatureTemplate>();

        public virtual void DetectRelatedBundle(DetectRelatedBundleEventArgs e)
        {
        }

        public virtual void DetectRelatedMsiPackage(DetectRelatedMsiPackageEventArgs e)
        {
        }

        public virtual void DetectMsiFeature(DetectMsiFeatureEventArgs e)
        {
        }

        public virtual void DetectPackageComplete(DetectPackageCompleteEventArgs e)
        {
        }
    }
}
