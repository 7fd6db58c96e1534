/*
 * Records the bundle version and installed version of each package in the inherited Packages list
 * while Burn detects packages. When Windows Installer reports a related MSI product as installed,
 * its product version becomes the matching package's installed version. When a package's detection
 * completes, any version still null is filled in from a package service built from the Burn
 * context.
 */
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using System;
using System.Linq;
using VELVAVIK.Setup.Bootstrapper.Core;

namespace VELVAVIK.Setup.Bootstrapper.Burn
{
    /*
     * This detector checks the installed version of MSI packages and fills in the bundle version and
     * the installed version of each package once its detection is complete.
     */
    internal class PackageVersionDetector : DetectorBase
    {
        private readonly BurnPackageService _burnPackageVersionService;

        internal PackageVersionDetector(BurnContext context)
        {
            if (context == null) throw new ArgumentNullException("context");
            _burnPackageVersionService = new BurnPackageService(context);
        }

        public override void DetectRelatedMsiPackage(DetectRelatedMsiPackageEventArgs e)
        {
            var product = new ProductInstallation(e.ProductCode);
            if (product.IsInstalled)
            {
                // First throws InvalidOperationException if no package has this id.
                var package = Packages.First(p => p.Package == e.PackageId);
                package.InstalledVersion = new SetupVersion(product.ProductVersion);
            }
        }

        public override void DetectPackageComplete(DetectPackageCompleteEventArgs e)
        {
            var package = Packages.FirstOrDefault(p => p.Package == e.PackageId);
            if (package != null)
            {
                if (package.BundleVersion == null)
                    package.BundleVersion = _burnPackageVersionService.GetBundleVersion(package.Package);
                // The null checks keep a version already set from a related MSI, so the service
                // only fills gaps.
                if (package.InstalledVersion == null)
                    package.InstalledVersion = _burnPackageVersionService.GetInstalledVersion(package.Package);
            }
        }
    }
}
