using System;
using System.Collections.Generic;
using System.Linq;

namespace VELVAVIK.Setup.Bootstrapper.Core.Modules
{
    [Serializable]
    public class SimpleMsiPackage : SimplePackage
    {
        /// <summary>
        /// Features der obersten Ebene.
        /// </summary>
        public List<SimpleFeature> Features { get; private set; }

        public SimpleMsiPackage(string id, VELVAVIKInstallState requestedState, List<SimpleFeature> features)
            : base(id, requestedState)
        {
            Features = features;
        }

        /// <summary>
        /// Alle Features des Pakets in allen Ebenen.
        /// </summary>
        public IEnumerable<SimpleFeature> GetAllFeatures()
        {
            return Features.SelectMany(f => f.Flatten(f1 => f1.Features));
        }
    }
}
