/*
 * Converts a System.Drawing Bitmap into a WPF BitmapSource through a GDI bitmap handle, and frees
 * that handle with gdi32 DeleteObject once the conversion is done.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace VELVAVIK.Setup.Bootstrapper.Core.UI
{
    public static class BitmapExtension
    {
        [DllImport("gdi32")]
        private static extern int DeleteObject(IntPtr o);

        /// <summary>
        /// Wandelt ein Bitmap in ein BitmapSource
        /// </summary>
        /// <param name="bitmap">Der <see cref="Bitmap"/>, der umgewandelt wird.</param>
        /// <returns>Ein BitmapSource</returns>
        public static BitmapSource ToBitmapSource(this Bitmap bitmap)
        {
            // GetHbitmap creates a new GDI bitmap, and the caller must free it.
            IntPtr ptr = bitmap.GetHbitmap();

            BitmapSource source = null;
            try
            {
                // Int32Rect.Empty takes the whole bitmap, and the empty size options keep its
                // original size.
                source = Imaging.CreateBitmapSourceFromHBitmap(ptr, IntPtr.Zero, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
            finally
            {
                // This runs even when the conversion throws, so each handle from GetHbitmap is
                // freed once.
                DeleteObject(ptr);
            }

            return source;
        }
    }
}
