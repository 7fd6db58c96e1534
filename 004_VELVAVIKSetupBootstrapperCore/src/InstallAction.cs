namespace VELVAVIK.Setup.Bootstrapper.Core
{
    /// <summary>
    /// Aktion des gesamten Bundles. Install, Uninstall, Modify und Repair tragen die Namen der
    /// Burn-Startaktionen, da die Umwandlung über den Namen erfolgt.
    /// </summary>
    public enum InstallAction
    {
        Install,
        Uninstall,
        Modify,
        Repair,
        Reinstall,
        UpdateReplace,
    }
}
