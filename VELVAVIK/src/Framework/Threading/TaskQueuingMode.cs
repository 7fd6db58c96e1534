/*
 * Names three policies for queueing tasks: all, only first and last, or only when idle.
 */
namespace VELVAVIK.Framework.Threading
{
    public enum TaskQueuingMode
    {
        QueueAll,
        OnlyFirstAndLast,
        OnlyIfIdle
    }
}
