using System;
using System.Windows.Controls;

namespace VELVAVIK.Framework.WPF.Controls
{
    /// <summary>
    /// Rahmen einer View, die als Popup in einem IPopupOrWindowDialogContainer angezeigt wird. Close meldet dem
    /// Container über Closed, dass das Popup entfernt werden soll.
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
