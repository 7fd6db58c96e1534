/*
 * Loads the small Windows shield stock icon with SHGetStockIconInfo and copies it into a Bitmap.
 * It then destroys the icon handle, makes black pixels transparent and converts the result into a
 * WPF BitmapSource through ToBitmapSource.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;

namespace VELVAVIK.Setup.Bootstrapper.Core.UI
{
    /// <summary>
    /// Der UAC Service.
    /// </summary>
    public static class UACService
    {

        /// <summary>
        /// Holt das Windows-Shield-Icon
        /// </summary>
        /// <returns>Das Icon</returns>
        public static BitmapSource GetShieldImage()
        {
            var shinfo = new SHSTOCKICONINFO();
            // cbSize must hold the marshaled size of the struct before the call.
            shinfo.cbSize = (uint)Marshal.SizeOf(shinfo);

            SHGetStockIconInfo(
                SHSTOCKICONID.SIID_SHIELD,
                SHGSI.SHGSI_ICON | SHGSI.SHGSI_SMALLICON,
                ref shinfo);

            // Only the image is copied into the Bitmap, so the icon handle in hIcon is destroyed
            // right after.
            var bitmap = Bitmap.FromHicon(shinfo.hIcon);
            DestroyIcon(shinfo.hIcon);
            // ToBitmapSource works from the separate GDI bitmap that GetHbitmap creates, so
            // disposing the Bitmap at the end of the block leaves the returned image intact.
            using (bitmap)
            {
                // Every pure black pixel becomes transparent before conversion.
                bitmap.MakeTransparent(Color.Black);
                return bitmap.ToBitmapSource();
            }
        }

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        [DllImport("Shell32.dll")]
        private static extern int SHGetStockIconInfo(SHSTOCKICONID siid, SHGSI uFlags, ref SHSTOCKICONINFO psii);

        [Flags]
        private enum SHGSI : uint
        {
            SHGSI_ICON = 0x000000100,
            SHGSI_SMALLICON = 0x000000001
        }

        private enum SHSTOCKICONID : uint
        {
            SIID_SHIELD = 77,
        }

        /// <summary>
        /// The sequential Unicode layout matches the native struct, so szPath is marshaled as a
        /// fixed inline UTF-16 buffer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SHSTOCKICONINFO
        {
            public UInt32 cbSize;
            public IntPtr hIcon;
            public Int32 iSysIconIndex;
            public Int32 iIcon;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szPath;
        }

    }
}
