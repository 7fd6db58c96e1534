/*
 * Unpacks a Burn bundle file into a destination directory with the WiX Unbinder.
 */
using Microsoft.Tools.WindowsInstallerXml;

namespace VELVAVIK.Setup.Bootstrapper.Burn
{
    public static class BundlePackageExtractor
    {
        #region Methods

        public static void ExtractPackages(string bundleFile, string destinationDir)
        {
            Unbinder unbinder = null;
            try
            {
                unbinder = new Unbinder();
                unbinder.Unbind(bundleFile, OutputType.Bundle, destinationDir);
            }
            finally
            {
                // This runs even when Unbind throws, so temporary files are removed. The null
                // check covers a failure inside the Unbinder constructor.
                unbinder?.DeleteTempFiles();
            }
        }
        #endregion
    }
}
