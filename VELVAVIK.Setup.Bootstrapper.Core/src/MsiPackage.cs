using System.Collections.Generic;
using System.Linq;

namespace VELVAVIK.Setup.Bootstrapper.Core
{
    public class MsiPackage : Package
    {
        /// <summary>
        /// Features der obersten Ebene; Unter-Features hängen an ihrem Eltern-Feature.
        /// </summary>
        public IEnumerable<Feature> Features { get; private set; }

        public MsiPackage(string id, string displayName, VELVAVIKInstallState currentState, SetupVersion bundleVersion, SetupVersion installedVersion,
            bool canUninstall, bool isAlwaysRequired, string fileName, bool isEmbedded, string downloadUrl, string installCondition, List<Feature> features)
            : base(id, displayName, currentState, bundleVersion, installedVersion, canUninstall, isAlwaysRequired, fileName, isEmbedded, downloadUrl, installCondition)
        {
            Features = features;
        }

        /// <summary>
        /// Alle Features des Pakets in allen Ebenen.
        /// </summary>
        public IEnumerable<Feature> GetAllFeatures()
        {
            return Features.SelectMany(f => f.Flatten(f1 => f1.Features));
        }

        /// <summary>
        /// Sucht ein Feature in allen Ebenen; null, wenn es nicht existiert.
        /// </summary>
        public Feature GetFeature(string id)
        {
            return GetAllFeatures().FirstOrDefault(f => f.Id == id);
        }
    }
}
