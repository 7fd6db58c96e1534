using System;
using System.Collections.Generic;

namespace VELVAVIK.Setup.Bootstrapper.Core.Modules
{
    /// <summary>
    /// Keeps only an id, a requested state and the child features, and can be serialized.
    /// </summary>
    [Serializable]
    public class SimpleFeature : SimpleInstallableItem
    {
        /// <summary>
        /// Unter-Features.
        /// </summary>
        public List<SimpleFeature> Features { get; private set; }

        public SimpleFeature(string id, VELVAVIKInstallState requestedState, List<SimpleFeature> features)
            : base(id, requestedState)
        {
            Features = features;
        }
    }
}
