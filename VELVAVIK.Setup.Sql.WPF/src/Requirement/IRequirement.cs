namespace VELVAVIK.Setup.Sql.WPF.Requirement
{
    /// <summary>
    /// A condition of the system that must hold before SQL Server can be installed.
    /// </summary>
    public interface IRequirement
    {
        /// <summary>
        /// Checks the condition against the running system.
        /// </summary>
        bool IsFullfilled();

        /// <summary>
        /// German text shown on the error page when the condition does not hold.
        /// </summary>
        string NotFullfilledText { get; }
    }
}
