using System;
using System.Windows.Controls;

namespace VELVAVIK.Framework.WPF.Controls
{
    /// <summary>
    /// Frame of a view shown as a popup in an IPopupOrWindowDialogContainer. Close tells the container
    /// through Closed that the popup is to be removed.
    /// </summary>
    public class PopupDialog : ContentControl
    {
        public event EventHandler Closed;

        public void Close()
        {
            Closed?.Invoke(this, EventArgs.Empty);
        }
    }
}
