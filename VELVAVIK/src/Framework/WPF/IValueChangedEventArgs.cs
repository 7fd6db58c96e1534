/*
 * Gives handlers the untyped old and new values of a change, read-only.
 */
namespace VELVAVIK.Framework.WPF
{
    public interface IValueChangedEventArgs
    {
        object OldValue { get; }
        
        object NewValue { get; }
    }
}
