namespace VELVAVIK.Setup.Bootstrapper.Core
{
    /// <summary>
    /// Beziehung zu einem verwandten Bundle. Die Namen entsprechen denen von Burn, da die Umwandlung
    /// über den Namen erfolgt.
    /// </summary>
    public enum BundleRelationType
    {
        None,
        Detect,
        Upgrade,
        Addon,
        Patch,
        Dependent,
        Update,
    }
}
