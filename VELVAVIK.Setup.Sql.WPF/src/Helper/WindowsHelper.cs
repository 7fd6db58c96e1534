using System.Diagnostics;

namespace VELVAVIK.Setup.Sql.WPF.Helper
{
    public static class WindowsHelper
    {
        /// <summary>
        /// Opens the Region settings of the control panel. The setup does not wait for the dialog;
        /// the error page watches the registry instead.
        /// </summary>
        public static void ShowRegionSettingsDialog()
        {
            var startInfo = new ProcessStartInfo();
            startInfo.FileName = "control.exe";
            startInfo.Arguments = "International";
            using (Process.Start(startInfo))
            {
            }
        }
    }
}
