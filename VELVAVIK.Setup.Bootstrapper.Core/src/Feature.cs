using System.Collections.Generic;

namespace VELVAVIK.Setup.Bootstrapper.Core
{
    public class Feature : InstallableItem
    {
        public bool Standalone { get; private set; }

        /// <summary>
        /// Unter-Features.
        /// </summary>
        public IEnumerable<Feature> Features { get; private set; }

        public Feature(string id, string title, VELVAVIKInstallState currentState, SetupVersion bundleVersion, SetupVersion installedVersion,
            bool isAlwaysRequired, bool standalone, List<Feature> features)
            : base(id, title, currentState, bundleVersion, installedVersion, isAlwaysRequired)
        {
            Standalone = standalone;
            // The list is stored as given, not copied, so later changes to it show through
            // Features.
            Features = features;
        }
    }
}
