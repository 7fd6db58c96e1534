using System.Collections.Generic;

namespace VELVAVIK.Setup.Bootstrapper.Core
{
    /// <summary>
    /// Das Setup-Bundle mit seinen Paketen und der auszuführenden Aktion.
    /// </summary>
    public class Bundle
    {
        public string Id { get; private set; }

        public string DisplayName { get; private set; }

        public SetupVersion Version { get; private set; }

        public string UpgradeCode { get; private set; }

        public IEnumerable<Package> Packages { get; private set; }

        public InstallAction Action { get; set; }

        /// <summary>
        /// Das erkannte verwandte Bundle; null, wenn keines erkannt wurde.
        /// </summary>
        public RelatedBundleInfo RelatedBundle { get; private set; }

        public Bundle(string id, string displayName, SetupVersion version, string upgradeCode, List<Package> packages, RelatedBundleInfo relatedBundle)
        {
            Id = id;
            DisplayName = displayName;
            Version = version;
            UpgradeCode = upgradeCode;
            Packages = packages;
            RelatedBundle = relatedBundle;
        }

        /// <summary>
        /// Alle Pakete und alle Features (in allen Ebenen), jedes Paket vor seinen Features.
        /// </summary>
        public IEnumerable<InstallableItem> GetItems()
        {
            foreach (Package package in Packages)
            {
                yield return package;

                if (package is MsiPackage msiPackage)
                {
                    foreach (Feature feature in msiPackage.GetAllFeatures())
                    {
                        yield return feature;
                    }
                }
            }
        }
    }
}
