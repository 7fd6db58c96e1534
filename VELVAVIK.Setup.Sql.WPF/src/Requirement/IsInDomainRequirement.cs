using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace VELVAVIK.Setup.Sql.WPF.Requirement
{
    /// <summary>
    /// The computer must be joined to a domain. NetGetJoinInformation answers from the local
    /// configuration, so no domain controller has to be reachable.
    /// </summary>
    public class IsInDomainRequirement : IRequirement
    {
        private const int NERR_SUCCESS = 0;
        private const int NET_SETUP_DOMAIN_NAME = 3;

        [DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
        private static extern int NetGetJoinInformation(string server, out IntPtr domain, out int status);

        [DllImport("netapi32.dll")]
        private static extern int NetApiBufferFree(IntPtr buffer);

        public bool IsFullfilled()
        {
            int result = NetGetJoinInformation(null, out IntPtr domain, out int status);
            if (result != NERR_SUCCESS)
            {
                throw new Win32Exception(result);
            }
            NetApiBufferFree(domain);
            return status == NET_SETUP_DOMAIN_NAME;
        }

        public string NotFullfilledText => "Dieser Computer ist nicht Mitglied einer Domäne. Microsoft SQL Server kann nur auf einem Computer installiert werden, der Mitglied einer Domäne ist.";
    }
}
