using System.ComponentModel;

namespace VELVAVIK.Setup.Bootstrapper.Burn
{
    public static class ErrorHelper
    {
        private const int FACILITY_WIN32 = 7;

        /// <summary>
        /// True for a failing HRESULT of the Win32 facility (0x8007xxxx); the exception then
        /// carries the Win32 error code held in the low word.
        /// </summary>
        public static bool IsWin32Error(int status, out Win32Exception exception)
        {
            if (status < 0 && ((status >> 16) & 0x1FFF) == FACILITY_WIN32)
            {
                exception = new Win32Exception(status & 0xFFFF);
                return true;
            }

            exception = null;
            return false;
        }
    }
}
