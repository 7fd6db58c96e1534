using System;
using System.Collections.Generic;

namespace VELVAVIK.Setup.Bootstrapper.Core.Modules
{
    /// <summary>
    /// Schlanke Abbildung eines <see cref="Bundle"/>: Pakete und Features nur mit Id und angefordertem
    /// Zustand.
    /// </summary>
    [Serializable]
    public class SimpleBundle
    {
        public List<SimplePackage> Packages { get; private set; }

        public SimpleBundle(List<SimplePackage> packages)
        {
            Packages = packages;
        }

        /// <summary>
        /// Alle Pakete und alle Features (in allen Ebenen), jedes Paket vor seinen Features.
        /// </summary>
        public IEnumerable<SimpleInstallableItem> GetItems()
        {
            foreach (SimplePackage package in Packages)
            {
                yield return package;

                if (package is SimpleMsiPackage msiPackage)
                {
                    foreach (SimpleFeature feature in msiPackage.GetAllFeatures())
                    {
                        yield return feature;
                    }
                }
            }
        }
    }
}
