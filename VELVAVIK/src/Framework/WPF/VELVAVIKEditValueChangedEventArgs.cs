using System.Windows;

namespace VELVAVIK.Framework.WPF
{
    /// <summary>
    /// Provides data for an edit value changed event.
    /// </summary>
    public class VELVAVIKEditValueChangedEventArgs : RoutedEventArgs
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
        /// Initializes a new instance of the <see cref="VELVAVIKEditValueChangedEventArgs"/> class.
        /// </summary>
        /// <param name="oldValue">The old value, which is set to the <see cref="OldValue"/> property.</param>
        /// <param name="newValue">The new value, which is set to the <see cref="NewValue"/> property.</param>
        /// <param name="routedEvent">The event to which these arguments refer, which is set to the <see cref="E:RoutedEventArgs.RoutedEvent"/> property.</param>
        public VELVAVIKEditValueChangedEventArgs(object oldValue, object newValue, RoutedEvent routedEvent) : base(routedEvent)
        {
            // The values are only assigned in the constructor, so a handler cannot change them.
            this.NewValue = newValue;
            this.OldValue = oldValue;
        }
    }
}
