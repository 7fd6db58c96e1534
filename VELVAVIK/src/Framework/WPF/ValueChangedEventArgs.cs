using System;

namespace VELVAVIK.Framework.WPF
{
    /// <summary>
    /// <see cref="EventArgs"/>, that stores the old value and the new value.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ValueChangedEventArgs<T> : EventArgs, IValueChangedEventArgs
    {
        /// <summary>
        /// The old value
        /// </summary>
        public T OldValue { get; }

        /// <summary>
        /// The new value.
        /// </summary>
        public T NewValue { get; }

        /// <summary>
        /// Explicit implementation gives untyped access for handlers that do not know T, and value
        /// types are boxed.
        /// </summary>
        object IValueChangedEventArgs.OldValue => OldValue;
        object IValueChangedEventArgs.NewValue => NewValue;

        /// <summary>
        /// Creates new instance of type <see cref="ValueChangedEventArgs{T}"/> with an old value and a new value.
        /// </summary>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        public ValueChangedEventArgs(T oldValue = default(T), T newValue = default(T))
        {
            // With the defaults, both values are default(T), for example null or 0, and cannot be
            // told apart from a real change to that value.
            OldValue = oldValue;
            NewValue = newValue;
        }
    }
}
