using System;

namespace VELVAVIK.Setup.Bootstrapper.Burn
{
    /// <summary>
    /// Raised when the engine cannot find a package or container. A subscriber may change the
    /// sources and choose Retry or Download.
    /// </summary>
    public class SourceNotFoundEventArgs : EventArgs
    {
        public string PackageOrContainerId { get; private set; }
        public string PayloadId { get; private set; }
        public string LocalSource { get; set; }
        public string DownloadSource { get; set; }
        public SourceNotFoundResult Result { get; set; }

        public SourceNotFoundEventArgs(string packageOrContainerId, string payloadId, string localSource, string downloadSource)
        {
            PackageOrContainerId = packageOrContainerId;
            PayloadId = payloadId;
            LocalSource = localSource;
            DownloadSource = downloadSource;
        }
    }
}
