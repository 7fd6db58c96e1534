using System;

namespace VELVAVIK.Setup.Sql.WPF.Requirement
{
    /// <summary>
    /// The number of logical processors must reach the minimum. Microsoft documents no core count
    /// for SQL Server Express on Windows (only an x64 processor with 1.4 GHz), so the minimum is
    /// one logical processor.
    /// </summary>
    public class LogicalProcessorsMinimumRequirement : IRequirement
    {
        private const int MINIMUM_LOGICAL_PROCESSORS = 1;

        public bool IsFullfilled()
        {
            return Environment.ProcessorCount >= MINIMUM_LOGICAL_PROCESSORS;
        }

        public string NotFullfilledText => $"Der Computer hat zu wenige logische Prozessoren. Microsoft SQL Server Express benötigt mindestens {MINIMUM_LOGICAL_PROCESSORS} logischen Prozessor.";
    }
}
