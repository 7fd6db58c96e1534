/*
 * Lets callers hand an action to a dispatcher without depending on how it runs.
 */
namespace VELVAVIK.Framework.Threading
{
    using System;

    public interface ITaskDispatcher
    {
        void Invoke(Action action);
    }
}
