/*
 * Registers and unregisters popup dialogs and WPF windows used as dialogs, and inherits the black
 * and disabled overlay flags from IBlackOverlayContainer.
 */
namespace VELVAVIK.Framework.WPF.Controls
{
    using System.Windows;

    public interface IPopupOrWindowDialogContainer : IBlackOverlayContainer
    {
        void AddPopupDialog(PopupDialog popupDialog);

        void RemovePopupDialog(PopupDialog popupDialog);

        void AddWindowDialog(Window popupDialog);

        void RemoveWindowDialog(Window popupDialog);
    }
}
