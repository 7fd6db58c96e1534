/*
 * Wraps a Windows system icon for use as a WPF image. Only the two static instances exist, each
 * holding a GDI+ Icon. ImageSource converts the icon handle to a BitmapSource on first read and
 * keeps it for every later read.
 */
using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace VELVAVIK.Framework.WPF
{
    /// <summary>
    /// Icon of a message box (a Windows system icon).
    /// </summary>
    public class VELVAVIKSystemIcon
    {
        public static readonly VELVAVIKSystemIcon Exclamation = new VELVAVIKSystemIcon(SystemIcons.Exclamation);

        public static readonly VELVAVIKSystemIcon Question = new VELVAVIKSystemIcon(SystemIcons.Question);

        private readonly Icon _icon;
        private ImageSource _imageSource;

        private VELVAVIKSystemIcon(Icon icon)
        {
            _icon = icon;
        }

        public ImageSource ImageSource
        {
            get
            {
                // Int32Rect.Empty takes the whole icon and the empty size options keep its own
                // size.
                return _imageSource ?? (_imageSource = Imaging.CreateBitmapSourceFromHIcon(_icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions()));
            }
        }
    }
}
