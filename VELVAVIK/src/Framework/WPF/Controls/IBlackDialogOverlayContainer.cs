/*
 * Exposes a settable flag for showing a black dialog overlay on the implementer.
 */
namespace VELVAVIK.Framework.WPF.Controls
{
    public interface IBlackDialogOverlayContainer
    {
        bool IsBlackDialogOverlayVisible { get; set; }
    }
}
