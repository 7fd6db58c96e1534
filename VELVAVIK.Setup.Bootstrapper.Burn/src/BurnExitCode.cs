/*
 * Named exit codes with fixed explicit values, so a cast to or from int gives exactly these
 * numbers.
 */
namespace VELVAVIK.Setup.Bootstrapper.Burn
{
    /// <summary>
    /// https://msdn.microsoft.com/en-us/library/windows/desktop/aa372835(v=vs.85).aspx
    /// </summary>
    public enum BurnExitCode
    {
        Success = 0,
        SkipRemainingActions = 259,
        UserExit = 1602,
        Failure = 1603,
        NotExecuted = 1626,
    }
}
