namespace VELVAVIK.Setup.Bootstrapper.Core
{
    /// <summary>
    /// Adds nothing to Package; only the type marks an executable package.
    /// </summary>
    public class ExePackage : Package
    {
        public ExePackage(string id, string displayName, VELVAVIKInstallState currentState, SetupVersion bundleVersion, SetupVersion installedVersion,
            bool canUninstall, bool isAlwaysRequired, string fileName, bool isEmbedded, string downloadUrl, string installCondition)
            : base(id, displayName, currentState, bundleVersion, installedVersion, canUninstall, isAlwaysRequired, fileName, isEmbedded, downloadUrl, installCondition)
        {
        }
    }
}
