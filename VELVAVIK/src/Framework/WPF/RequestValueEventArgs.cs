using System;

namespace VELVAVIK.Framework.WPF
{
    /// <summary>
    /// <see cref="EventArgs"/>, that stores a value.
    /// </summary>
    /// <typeparam name="T">The value type.</typeparam>
    public class RequestValueEventArgs<T> : EventArgs
    {
        /// <summary>
        /// Creates new instance of type <see cref="RequestValueEventArgs{T}"/> with a value.
        /// </summary>
        /// <param name="value"></param>
        public RequestValueEventArgs(T value = default(T)) => Value = value;

        /// <summary>
        /// The value.
        /// </summary>
        public T Value { get; set; }
    }
}
