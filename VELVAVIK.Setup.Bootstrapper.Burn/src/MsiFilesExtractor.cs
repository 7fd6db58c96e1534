/*
 * Extracts the files of an MSI package, opened read-only, into a destination directory.
 */
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Deployment.WindowsInstaller.Package;

namespace VELVAVIK.Setup.Bootstrapper.Burn
{
    public static class MsiFilesExtractor
    {
        public static void ExtractFiles(string msiFile, string destinationDir)
        {
            // WorkingDirectory is set before ExtractFiles so the files land in destinationDir. The
            // using block disposes the package even if extraction throws.
            var installPackage = new InstallPackage(msiFile,
                    DatabaseOpenMode.ReadOnly)
            { WorkingDirectory = destinationDir };

            using (installPackage)
            {
                installPackage.ExtractFiles();
            }
        }
    }
}
