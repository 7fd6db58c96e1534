/*
 * Exposes settable visibility flags for a black overlay and a disabled overlay.
 */
namespace VELVAVIK.Framework.WPF.Controls
{
    public interface IBlackOverlayContainer
    {
        bool IsBlackOverlayVisible { get; set; }

        bool IsDisabledOverlayVisible { get; set; }
    }
}
