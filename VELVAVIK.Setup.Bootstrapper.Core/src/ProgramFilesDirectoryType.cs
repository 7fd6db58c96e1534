namespace VELVAVIK.Setup.Bootstrapper.Core
{
    /// <summary>
    /// Welches Programme-Verzeichnis gemeint ist.
    /// </summary>
    public enum ProgramFilesDirectoryType
    {
        /// <summary>
        /// Das Programme-Verzeichnis des Betriebssystems (auf 64-Bit-Systemen das 64-Bit-Verzeichnis,
        /// auch aus einem 32-Bit-Prozess).
        /// </summary>
        Default,
    }
}
