/*
 * Lets one thread hand an action to another and block until it has run, using a handshake of two
 * AutoResetEvents. Invoke stores the action, wakes the thread waiting in DoEvent, and waits.
 * DoEvent runs and clears the action, then releases the invoker.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace VELVAVIK.Framework.Threading
{
    public class TaskDispatcher : ITaskDispatcher
    {
        private Action _action;
        private AutoResetEvent _bgAutoResetEvent;
        private AutoResetEvent _uiAutoResetEvent;

        public TaskDispatcher()
        {
            _uiAutoResetEvent = new AutoResetEvent(false);
            _bgAutoResetEvent = new AutoResetEvent(false);
        }

        internal void SetTask(Task task)
        {
            // When the task finishes, a DoEvent call that is waiting wakes up even if no Invoke
            // came, and with no action it just signals the other event.
            task.ContinueWith(t =>
                {
                    _uiAutoResetEvent.Set();
                });
        }

        internal void DoEvent()
        {
            _uiAutoResetEvent.WaitOne();
            if (_action != null)
            {
                _action();
                _action = null;
            }
            _bgAutoResetEvent.Set();
        }

        public void Invoke(Action action)
        {
            _action = action;
            _uiAutoResetEvent.Set();
            _bgAutoResetEvent.WaitOne();
        }
    }
}
