using System;

namespace VELVAVIK.Setup.Sql.WPF.Requirement
{
    /// <summary>
    /// The number of logical processors must reach the minimum of two.
    /// </summary>
    public class LogicalProcessorsMinimumRequirement : IRequirement
    {
        private const int MINIMUM_LOGICAL_PROCESSORS = 2;

        public bool IsFullfilled()
        {
            return Environment.ProcessorCount >= MINIMUM_LOGICAL_PROCESSORS;
        }

        public string NotFullfilledText => $"Der Computer hat zu wenige logische Prozessoren. Microsoft SQL Server Express benötigt mindestens {MINIMUM_LOGICAL_PROCESSORS} logische Prozessoren.";
    }
}
