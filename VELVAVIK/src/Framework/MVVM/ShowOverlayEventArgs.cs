/*
 * Event data that pairs an overlay mode with a TaskCompletionSource<bool>, so whoever holds the
 * source's Task can get a bool result once the source is completed.
 */
using System.Threading.Tasks;

namespace VELVAVIK.Framework.MVVM
{
    public class ShowOverlayEventArgs : System.EventArgs
    {
        public 
        ShowOverlayEventArgs (
            DisableOverlayMode mode, 
            TaskCompletionSource<bool> taskCompletionSource)
        {
            Mode = mode;
            TaskCompletionSource = taskCompletionSource;
        }

        public DisableOverlayMode
        Mode                                    {get;}

        /// <summary>
        /// The property is get-only, so the source reference stays fixed, but the source itself can
        /// still be completed.
        /// </summary>
        public TaskCompletionSource<bool>
        TaskCompletionSource                    {get;}
    }
}
