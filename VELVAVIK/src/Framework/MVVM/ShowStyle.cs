/*
 * Lists the ways a ViewModel's view can be shown, with Window as zero.
 */
namespace VELVAVIK.Framework.MVVM
{
    public enum ShowStyle
    {
        Window = 0,
        Dialog,
        LocalDialog,
        Popup,
        Adorner
    }
}
