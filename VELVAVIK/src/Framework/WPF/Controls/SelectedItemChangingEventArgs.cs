/*
 * Routed event data naming the item a selection is about to change to, fixed at construction.
 */
using System.Windows;

namespace VELVAVIK.Framework.WPF.Controls
{
    public class SelectedItemChangingEventArgs : RoutedEventArgs
    {
        public SelectedItemChangingEventArgs(RoutedEvent routedEvent, object source, object newItem)
            : base(routedEvent, source)
        {
            NewItem = newItem;
        }

        public object NewItem { get; private set; }
    }
}
