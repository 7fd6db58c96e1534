using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using VELVAVIK.Setup.Bootstrapper.Core;
using System;

namespace VELVAVIK.Setup.Bootstrapper.Burn
{
    /*
     * This detector gets the data of related bundles e.g. the product code and the version of the
     * related bundle.
     */
    internal class RelatedBundleDetector : DetectorBase
    {
        // stores the data of the detected related bundle.
        public bool Detected { get; private set; }

        public string ProductCode { get; private set; }
        public SetupVersion Version { get; private set; }
        public string Tag { get; private set; }
        public BundleRelationType RelationType { get; private set; }
        public RelatedBundleOperation Operation { get; private set; }

        public override void DetectRelatedBundle(DetectRelatedBundleEventArgs e)
        {
            // Each call overwrites the previous values, so after several related bundles only the
            // last one detected is kept.
            ProductCode = e.ProductCode;
            Version = new SetupVersion(e.Version);
            Tag = e.BundleTag;
            // The Burn enum is converted by name, so a value with no matching name here becomes
            // None instead of throwing.
            if (!Enum.TryParse(e.RelationType.ToString(), out BundleRelationType relationType))
                relationType = BundleRelationType.None;
            // Same name-based mapping as for the relation type, falling back to None.
            if (!Enum.TryParse(e.Operation.ToString(), out RelatedBundleOperation relatedBundleOperation))
                relatedBundleOperation = RelatedBundleOperation.None;
            RelationType = relationType;
            Operation = relatedBundleOperation;
            // Set last, after all other properties are filled.
            Detected = true;
        }
    }
}
