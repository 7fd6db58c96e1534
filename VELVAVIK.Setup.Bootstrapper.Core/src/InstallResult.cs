namespace VELVAVIK.Setup.Bootstrapper.Core
{
    /// <summary>
    /// A cancel is reported apart from a failure.
    /// </summary>
    public enum InstallResult
    {
        Succeeded,
        Cancelled,
        Failed,
    }
}
