using System;
using System.Collections.Generic;
using System.Linq;
using VELVAVIK.Setup.Bootstrapper.Burn;
using VELVAVIK.Setup.Bootstrapper.Core;
using VELVAVIK.Setup.Sql.WPF.Enum;
using VELVAVIK.Setup.Sql.WPF.Service;

namespace VELVAVIK.Setup.Sql.WPF.Installer
{
    /// <summary>
    /// Installs the chosen SQL Server edition through the Burn engine.
    /// </summary>
    public class SqlInstaller : BurnInstaller
    {
        private readonly SqlServer _sqlServer;

        public SqlInstaller(BurnContext context, Bundle bundle, ILogger logger, IntPtr windowHandle, SqlServer sqlServer)
            : base(context, bundle, logger, windowHandle)
        {
            _sqlServer = sqlServer ?? throw new ArgumentNullException(nameof(sqlServer));
        }

        /// <summary>
        /// Requests the chosen edition's package and its cumulative update, and none of the other
        /// SQL Server packages. Packages that are no SQL Server package keep their requested state.
        /// </summary>
        public void SetRequestedStates()
        {
            var requestedIds = new List<string> { _sqlServer.PackageId.ToString() };
            if (_sqlServer.CumulativeUpdatePackageId.HasValue)
            {
                requestedIds.Add(_sqlServer.CumulativeUpdatePackageId.Value.ToString());
            }

            // System.Enum is named in full, because the namespace Sql.WPF.Enum hides it here.
            string[] sqlPackageIds = System.Enum.GetNames(typeof(PackageId));

            foreach (Package package in _bundle.Packages.Where(p => sqlPackageIds.Contains(p.Id)))
            {
                package.RequestState = requestedIds.Contains(package.Id) ? VELVAVIKInstallState.Present : VELVAVIKInstallState.Absent;
            }
        }
    }
}
