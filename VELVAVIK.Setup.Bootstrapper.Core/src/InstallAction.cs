namespace VELVAVIK.Setup.Bootstrapper.Core
{
    /// <summary>
    /// Aktion des gesamten Bundles. Install, Uninstall, Modify, Repair und UpdateReplace tragen die
    /// Namen der Burn-Startaktionen, da die Umwandlung über den Namen erfolgt.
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
