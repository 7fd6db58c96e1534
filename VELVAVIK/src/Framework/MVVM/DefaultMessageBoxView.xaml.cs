/*
 * Code-behind for a message box window that hides the title-bar system menu, and with it the close
 * button, unless its data context has a Cancelable property that is true.
 */
namespace VELVAVIK.Framework.MVVM {
    using System;
    using System.Windows;
    using System.Windows.Interop;
    using System.Runtime.InteropServices;

    using Reflection;

    public partial class DefaultMessageBoxView {
        [DllImport("user32.dll")]
        private static extern uint GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, uint dwNewLong);

        private const int GWL_STYLE = -16; //hex constant for style changing            
        private const uint WS_SYSMENU = 0x80000;
        
        public DefaultMessageBoxView() {
            InitializeComponent();
        }

        /// <summary>
        /// Runs once the native window handle exists. A missing context or property counts as not
        /// cancelable, and the cast assumes Cancelable holds a bool.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            if (DataContext is null || !PropertyAccessor.HasProperty(DataContext, "Cancelable") || !(bool)PropertyAccessor.GetProperty(DataContext, "Cancelable"))
            {
                IntPtr hwnd = new WindowInteropHelper(this).Handle;

                //Hiding CloseButton
                SetWindowLong(hwnd, GWL_STYLE, GetWindowLong(hwnd, GWL_STYLE) & ~WS_SYSMENU);
            }

            base.OnSourceInitialized(e);


        }
    }
}
