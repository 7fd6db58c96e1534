using System.Globalization;

namespace VELVAVIK.Server.Configurator.Models
{
    /// <summary>
    /// One downloadable setup: its version, language (invariant when language-neutral), bitness
    /// and whether it is a service pack for an earlier setup.
    /// </summary>
    public class SetupFile
    {
        public SetupFile(Version version, CultureInfo language, bool is64Bit, bool isServicePack, string downloadLink)
        {
            Version = version;
            Language = language;
            Is64Bit = is64Bit;
            IsServicePack = isServicePack;
            DownloadLink = downloadLink;
        }

        public Version Version { get; }

        public CultureInfo Language { get; }

        public bool Is64Bit { get; }

        public bool IsServicePack { get; }

        public string DownloadLink { get; }
    }
}
