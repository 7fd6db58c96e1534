namespace VELVAVIK.Setup.Sql.WPF.Parameter
{
    /// <summary>
    /// Switches of this setup, filled by ArgumentsParser from "/Name", "/Name=1" or "/Name=0"
    /// (the name is compared ignoring case). A switch that is not given stays false.
    /// </summary>
    public class InputParameters
    {
        /// <summary>
        /// /SkipRAMMinimumCheck: skips the check of the minimum main memory.
        /// </summary>
        public bool SkipRAMMinimumCheck { get; set; }

        /// <summary>
        /// /SkipLogicalProcessorsMinimumCheck: skips the check of the minimum number of logical
        /// processors.
        /// </summary>
        public bool SkipLogicalProcessorsMinimumCheck { get; set; }

        /// <summary>
        /// /SkipWorkstationCheck: allows the installation on a workstation operating system.
        /// </summary>
        public bool SkipWorkstationCheck { get; set; }

        /// <summary>
        /// /SkipDomainCheck: allows the installation on a computer that is not a domain member.
        /// </summary>
        public bool SkipDomainCheck { get; set; }
    }
}
