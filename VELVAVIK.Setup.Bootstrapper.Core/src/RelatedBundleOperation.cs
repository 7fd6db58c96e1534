namespace VELVAVIK.Setup.Bootstrapper.Core
{
    /// <summary>
    /// Geplante Operation für ein verwandtes Bundle. Die Namen entsprechen denen von Burn, da die
    /// Umwandlung über den Namen erfolgt. None und NoneOrUnknown sind derselbe Wert, ebenso Remove
    /// (Name bei Burn) und Uninstall.
    /// </summary>
    public enum RelatedBundleOperation
    {
        None,
        NoneOrUnknown = None,
        Downgrade,
        MinorUpdate,
        MajorUpgrade,
        Remove,
        Uninstall = Remove,
        Install,
        Repair,
    }
}
