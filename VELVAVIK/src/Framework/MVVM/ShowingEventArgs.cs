/*
 * Mutable data for a show request: only this assembly can construct it, starting from a ShowStyle,
 * and every property has a public setter so receivers can change or fill in values.
 */
using System.Threading.Tasks;

namespace VELVAVIK.Framework.MVVM
{
    public class ShowingEventArgs
    {
        internal
        ShowingEventArgs (ShowStyle showStyle)
        {
            this.ShowStyle = showStyle;
        }

        public ShowStyle
        ShowStyle                               {get; set;}

        /// <summary>
        /// Nullable, so null stays distinct from true and false.
        /// </summary>
        public bool?
        DialogResult                            {get; set;}

        public System.Nullable<nint>
        ParentWindowHwnd                        {get; set;}

        public bool
        UseDispatcherLoopForLocalDialog         {get; set;}

        public Task
        LocalDialogTask                         {get; set;}

        public System.Nullable<int>
        NumberOfPopupOverlayHierarchies         {get; set;}
    }
}
