namespace VELVAVIK.Setup.Bootstrapper.Core
{
    /// <summary>
    /// Anzeigemodus der Oberfläche, abgeleitet vom Burn-Anzeigemodus.
    /// </summary>
    public enum UIDisplayType
    {
        Hidden,
        Passive,
        Full,
        Basic,
    }
}
