/*
 * Asks Windows for its memory figures through GlobalMemoryStatusEx and compares the total physical
 * memory, in whole megabytes, with a fixed minimum. A failed call raises a Win32Exception instead
 * of giving an answer.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace VELVAVIK.Setup.Sql.WPF.Requirement
{
    /// <summary>
    /// The main memory must reach Microsoft's documented minimum for SQL Server Express
    /// (512 MB for the Express editions of SQL Server 2016 to 2022).
    /// </summary>
    public class RAMMinimumRequirement : IRequirement
    {
        private const ulong MINIMUM_RAM_MB = 512;

        /// <summary>
        /// Sequential layout keeps the fields in declaration order, matching the native structure
        /// that the call fills in.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct MEMORYSTATUSEX
        {
            public uint dwLength;
            public uint dwMemoryLoad;
            public ulong ullTotalPhys;
            public ulong ullAvailPhys;
            public ulong ullTotalPageFile;
            public ulong ullAvailPageFile;
            public ulong ullTotalVirtual;
            public ulong ullAvailVirtual;
            public ulong ullAvailExtendedVirtual;
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GlobalMemoryStatusEx(ref MEMORYSTATUSEX lpBuffer);

        public bool IsFullfilled()
        {
            // dwLength must hold the structure size before the call, because the API checks it.
            var status = new MEMORYSTATUSEX { dwLength = (uint)Marshal.SizeOf(typeof(MEMORYSTATUSEX)) };
            if (!GlobalMemoryStatusEx(ref status))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
            // Integer division rounds down. For example, 536,346,624 bytes gives 523,776 KB, which
            // gives 511 MB (not 511.5), so the check fails.
            return status.ullTotalPhys / 1024 / 1024 >= MINIMUM_RAM_MB;
        }

        public string NotFullfilledText => $"Der Computer hat zu wenig Arbeitsspeicher. Microsoft SQL Server Express benötigt mindestens {MINIMUM_RAM_MB} MB Arbeitsspeicher.";
    }
}
