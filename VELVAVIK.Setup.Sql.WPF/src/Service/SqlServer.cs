using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VELVAVIK.Setup.Bootstrapper.Core;
using VELVAVIK.Setup.Sql.WPF.Enum;
using VELVAVIK.Setup.Sql.WPF.Requirement;

namespace VELVAVIK.Setup.Sql.WPF.Service
{
    /// <summary>
    /// One installable SQL Server edition of the bundle: its package, the requirements it places
    /// on the system and the place where its setup writes Summary.txt.
    /// </summary>
    public abstract class SqlServer
    {
        protected const string SQL_SERVER_MAIN_DIRECTORY = "Microsoft SQL Server";
        protected const string SQL_SERVER_SETUP_LOG_DIRECTORY = @"Setup Bootstrap\Log";

        private const string SUMMARY_LOG_FILE_NAME = "Summary.txt";
        private const string SUMMARY_LOG_EXIT_MESSAGE = "Exit message:";
        private const string SUMMARY_LOG_EXIT_CODE = "Exit code (Decimal):";

        private readonly Bundle _bundle;

        protected SqlServer(Bundle bundle)
        {
            _bundle = bundle ?? throw new ArgumentNullException(nameof(bundle));
        }

        public abstract PackageId PackageId { get; }

        /// <summary>
        /// The cumulative update installed together with this edition, or null if there is none.
        /// </summary>
        public virtual PackageId? CumulativeUpdatePackageId => null;

        /// <summary>
        /// Checked for every edition; they decide whether it is offered at all.
        /// </summary>
        protected abstract IEnumerable<IRequirement> TechnicalRequirements { get; }

        /// <summary>
        /// Checked only for the chosen edition, when the user starts the installation.
        /// </summary>
        protected abstract IEnumerable<IRequirement> SpecialRequirements { get; }

        /// <summary>
        /// The folder in which the SQL Server setup of this edition writes its logs.
        /// </summary>
        public abstract string LogFilesRootDir { get; }

        /// <summary>
        /// The display name of the bundle package whose id is this edition's PackageId.
        /// </summary>
        public string DisplayName => _bundle.Packages.First(p => p.Id == PackageId.ToString()).DisplayName;

        public bool TechnicalRequirementsFullfilled()
        {
            return TechnicalRequirements.All(r => r.IsFullfilled());
        }

        /// <summary>
        /// Gives the text of the first requirement that does not hold, or null if all hold.
        /// </summary>
        public bool SpecialRequirementsFullfilled(out string errorText)
        {
            IRequirement failed = SpecialRequirements.FirstOrDefault(r => !r.IsFullfilled());
            errorText = failed?.NotFullfilledText;
            return failed == null;
        }

        public string GetSummaryLogFilePath()
        {
            return Path.Combine(LogFilesRootDir, SUMMARY_LOG_FILE_NAME);
        }

        /// <summary>
        /// The text after "Exit message:" in Summary.txt, or null when the file or the line does
        /// not exist.
        /// </summary>
        public string GetSummaryLogExitMessage()
        {
            return GetSummaryLogValue(SUMMARY_LOG_EXIT_MESSAGE);
        }

        /// <summary>
        /// The number after "Exit code (Decimal):" in Summary.txt, or null when the file or the
        /// line does not exist. 3010 means success with a restart required.
        /// </summary>
        public int? GetSummaryLogExitErrorCode()
        {
            int exitCode;
            if (int.TryParse(GetSummaryLogValue(SUMMARY_LOG_EXIT_CODE), out exitCode))
            {
                return exitCode;
            }
            return null;
        }

        /// <summary>
        /// Summary.txt lists "Name:   value" lines; the first line with the given name counts.
        /// </summary>
        private string GetSummaryLogValue(string name)
        {
            string path = GetSummaryLogFilePath();
            if (!File.Exists(path))
            {
                return null;
            }

            string line = File.ReadLines(path).Select(l => l.Trim()).FirstOrDefault(l => l.StartsWith(name, StringComparison.OrdinalIgnoreCase));
            return line?.Substring(name.Length).Trim();
        }
    }
}
