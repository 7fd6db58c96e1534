/*
 * Copies requested install states from a SimpleBundle or an InstallTemplate onto the matching
 * packages, MSI features and items of the wrapped Bundle, matching by Id.
 */
using System;
using VELVAVIK.Setup.Bootstrapper.Core.Modules;
using System.Linq;

namespace VELVAVIK.Setup.Bootstrapper.Core
{
    public class RequestStatesAdoptService
    {
        #region Properties

        protected readonly Bundle _bundle;

        #endregion

        #region Construction

        /// <summary>
        /// Initialisiert eine neue Instanz des <see cref="RequestStatesAdoptService"/>-Typs.
        /// </summary>
        /// <param name="bundle">Instanz des <see cref="Bundle"/>-Typs, welches die Instanz von <see cref="RequestStatesAdoptService"/> adressiert.</param>
        public RequestStatesAdoptService(Bundle bundle)
        {
            _bundle = (bundle ?? throw new ArgumentNullException(nameof(bundle)));
        }

        #endregion

        #region Methods

        public void AdoptRequestStates(SimpleBundle simpleBundle)
        {
            foreach (Package package in _bundle.Packages)
            {
                // Ids are compared with ==, so case matters here. Packages without a counterpart
                // keep their current RequestState.
                SimplePackage simplePackage = simpleBundle.Packages.FirstOrDefault(p => p.Id == package.Id);
                if (simplePackage != null)
                {
                    package.RequestState = simplePackage.RequestedState;
                    MsiPackage msiPackage = package as MsiPackage;
                    if (msiPackage != null)
                    {
                        // The explicit cast requires that a simple package matching an MsiPackage
                        // is a SimpleMsiPackage; otherwise an InvalidCastException is thrown.
                        SimpleMsiPackage simpleMsiPackage = (SimpleMsiPackage)simplePackage;
                        foreach (Feature feature in msiPackage.GetAllFeatures())
                        {
                            SimpleFeature simpleFeature = simpleMsiPackage.GetAllFeatures().FirstOrDefault(f => f.Id == feature.Id);
                            if (simpleFeature != null)
                            {
                                feature.RequestState = simpleFeature.RequestedState;
                            }
                            else
                            {
                                // Features the simple package does not list are set to Absent
                                // rather than left as they were, unlike unmatched packages.
                                feature.RequestState = VELVAVIKInstallState.Absent;
                            }
                        }
                    }
                }
            }
        }

        public void AdoptRequestStates(InstallTemplate template)
        {
            foreach (InstallableItem item in _bundle.GetItems()) //  (but SimpleInstallableItem doesn't garantees that InstallableItem.RequestedState for any bundle item is set to absent )
            {
                // Matching is case-insensitive through InstallTemplate.Contains. This overload
                // only ever raises items to Present and never lowers any to Absent.
                if (template.Contains(item.Id))
                {
                    item.RequestState = VELVAVIKInstallState.Present;
                }
            }
        }

        #endregion
    }
}
