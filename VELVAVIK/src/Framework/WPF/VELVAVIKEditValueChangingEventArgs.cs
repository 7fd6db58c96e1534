using System.Windows;

namespace VELVAVIK.Framework.WPF
{
    /// <summary>
    /// Provides data for an edit value changing event.
    /// </summary>
    public class VELVAVIKEditValueChangingEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// The value before the change.
        /// </summary>
        public object OldValue { get; private set; }

        /// <summary>
        /// The new value.
        /// </summary>
        public object NewValue { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="VELVAVIKEditValueChangingEventArgs"/> class.
        /// </summary>
        /// <param name="oldValue">The old value, which is set to the <see cref="OldValue"/> property.</param>
        /// <param name="newValue">The new value, which is set to the <see cref="NewValue"/> property.</param>
        /// <param name="routedEvent">The event to which these arguments refer, which is set to the <see cref="E:RoutedEventArgs.RoutedEvent"/> property.</param>
        public VELVAVIKEditValueChangingEventArgs(object oldValue, object newValue, RoutedEvent routedEvent) : base(routedEvent)
        {
            // As in the changed event, the values are fixed once the event is created, so a
            // handler that wants to refuse the change needs another mechanism.
            this.NewValue = newValue;
            this.OldValue = oldValue;
        }
    }
}
