namespace VELVAVIK.Setup.Bootstrapper.Core
{
    public enum InstallResult
    {
        Succeeded,
        Success = Succeeded,
        Cancelled,
        Failed,
    }
}
