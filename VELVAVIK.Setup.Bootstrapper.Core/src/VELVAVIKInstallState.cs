namespace VELVAVIK.Setup.Bootstrapper.Core
{
    /// <summary>
    /// Installations-Zustand eines Pakets oder Features, als aktueller oder angeforderter Zustand.
    /// Die Namen in einer Zeile sind derselbe Wert unter verschiedenen Namen.
    /// </summary>
    public enum VELVAVIKInstallState
    {
        None = 0,
        Unknown = None,

        Absent = 1,
        NotInstalled = Absent,

        Present = 2,
        Installed = Present,
        Local = Present,

        Repair = 3,
        Repaired = Repair,

        /// <summary>
        /// Keine eindeutige Auswahl (z. B. ein teilweise ausgewähltes Feature im Baum).
        /// </summary>
        Default = 4,
    }
}
