namespace VELVAVIK.Setup.Bootstrapper.Core
{
    public abstract class Package : InstallableItem
    {
        /// <summary>
        /// False für permanente Pakete, die nicht deinstalliert werden können.
        /// </summary>
        public bool CanUninstall { get; private set; }

        public string FileName { get; private set; }

        public bool IsEmbedded { get; private set; }

        public string DownloadUrl { get; private set; }

        public string InstallCondition { get; private set; }

        protected Package(string id, string displayName, VELVAVIKInstallState currentState, SetupVersion bundleVersion, SetupVersion installedVersion,
            bool canUninstall, bool isAlwaysRequired, string fileName, bool isEmbedded, string downloadUrl, string installCondition)
            : base(id, displayName, currentState, bundleVersion, installedVersion, isAlwaysRequired)
        {
            CanUninstall = canUninstall;
            FileName = fileName;
            IsEmbedded = isEmbedded;
            DownloadUrl = downloadUrl;
            InstallCondition = installCondition;
        }
    }
}
