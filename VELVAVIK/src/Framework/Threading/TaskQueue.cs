using VELVAVIK.Framework.List;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace VELVAVIK.Framework.Threading
{
    /// <summary>
    /// Serializes async operations: QueueAll chains each one after the previous, OnlyFirstAndLast
    /// runs the current one and at most the latest one queued after it.
    /// </summary>
    public class TaskQueue
    {
        private TaskQueuingMode _mode;

        /// <summary>
        /// Der aktuelle TaskCompletionSource für alle Task (aber noch nicht abgeschlossen).
        /// Dieses enthält den aktuellen Task!
        /// </summary>
        private TaskCompletionSource<object> _curTaskCompletionSource;


        /// <summary>
        /// This contains all asyncOperations.
        /// Variable needed to cancel (clear) the current asyncOperation.
        /// </summary>
        private WeakHashSet<Func<Task>> _notCanceledOperations = new WeakHashSet<Func<Task>>();
        


        public TaskQueue(TaskQueuingMode mode)
        {
            _mode = mode;
        }

        private Func<Task> NextOperation { get; set; }


        private object _lockObject = new object();

        public Task Task
        {
            // With nothing queued yet, returns an already completed task so callers can always
            // await it.
            get { return _curTaskCompletionSource?.Task ?? System.Threading.Tasks.Task.FromResult((object)null); }
        }


        public Task Run(Func<Task> asyncOperation)
        {
            TaskCompletionSource<object> nextTaskCompletionSource = null;
            TaskCompletionSource<object> newTaskCompletionSource = null;
            TaskCompletionSource<object> curTaskCompletionSource = null;
            bool curTaskStarted = false;
            bool curTaskIdle = false;
            lock (_lockObject)
            {
                // Registered so ClearQueue can cancel it before it starts; weak references let
                // dropped delegates be collected.
                _notCanceledOperations.Add(asyncOperation);

                // _curTaskCompletionSource merken
                curTaskCompletionSource = _curTaskCompletionSource;

                nextTaskCompletionSource = new TaskCompletionSource<object>();
                // A queue with no task or a finished one starts this operation at once.
                if (curTaskCompletionSource == null || curTaskCompletionSource.Task.IsCompleted)
                {
                    _curTaskCompletionSource = newTaskCompletionSource = nextTaskCompletionSource;
                    curTaskIdle = true;
                }
                else if (_mode == TaskQueuingMode.QueueAll)
                {
                    _curTaskCompletionSource = newTaskCompletionSource = nextTaskCompletionSource;
                }
                else if (_mode == TaskQueuingMode.OnlyFirstAndLast)
                {
                    // The first waiter creates a new pending source; later waiters replace the
                    // queued operation and share that same source, so all of them complete when
                    // the last one does.
                    if (NextOperation == null)
                    {
                        curTaskStarted = true;
                        _curTaskCompletionSource = nextTaskCompletionSource;
                    }
                    else
                    {
                        // NextOperation wird nicht ausgeführt, also wird das vorherige nachfolgende task zum ersten, sowie alle andere.
                        nextTaskCompletionSource = _curTaskCompletionSource;
                    }
                    NextOperation = asyncOperation;
                    newTaskCompletionSource = _curTaskCompletionSource;
                }
            }


            if (curTaskIdle)
            {
                // if cancelled, don't start a new task.
                if (_notCanceledOperations.Contains(asyncOperation))
                {
                    // Faults are passed to the returned task as well as being reported through
                    // ObserveErrors.
                    asyncOperation().ObserveErrors().ContinueWith(t =>
                    {
                        if (t.IsFaulted)
                            nextTaskCompletionSource.SetException(t.Exception);
                        else
                            nextTaskCompletionSource.SetResult(null);
                    });
                }
                else
                    nextTaskCompletionSource.SetCanceled();
            }
            else if (_mode == TaskQueuingMode.QueueAll)
            {
                // Each operation waits for the previous source, so operations run strictly in the
                // order Run was called.
                curTaskCompletionSource.Task.ContinueWith(t =>
                {
                    // if cancelled, don't start a new task.
                    if (_notCanceledOperations.Contains(asyncOperation))
                    {
                        asyncOperation().ObserveErrors().ContinueWith(t2 =>
                        {
                            if (nextTaskCompletionSource != null)
                            {
                                if (t2.IsFaulted)
                                    nextTaskCompletionSource.SetException(t2.Exception);
                                else
                                    nextTaskCompletionSource.SetResult(null);
                            }
                        });
                    }
                    else
                        nextTaskCompletionSource.SetCanceled();
                });
            }
            else if (_mode == TaskQueuingMode.OnlyFirstAndLast && curTaskStarted)
            {
                // Only the caller that created the pending slot attaches the continuation; the
                // others just swap NextOperation.
                curTaskCompletionSource.Task.ContinueWith(t =>
                {
                    // cancel check must be inside of the ContinueWith because the next NextOperation might be cancelled from another thread.
                    Func<Task> nextOperation = null;
                    // Taken under the lock so a concurrent Run or ClearQueue cannot change the
                    // operation between the read and the reset.
                    lock (_lockObject)
                    {
                        nextOperation = NextOperation;
                        NextOperation = null;
                    }
                    if (nextOperation != null)
                    {
                        nextOperation().ObserveErrors().ContinueWith(t2 =>
                        {
                            if (nextTaskCompletionSource != null)
                            {
                                if (t2.IsFaulted)
                                    nextTaskCompletionSource.SetException(t2.Exception);
                                else
                                    nextTaskCompletionSource.SetResult(null);
                            }
                        });
                    }
                    else
                        nextTaskCompletionSource.SetCanceled();
                });
            }

            return (newTaskCompletionSource ?? curTaskCompletionSource).Task;
        }

        /// <summary>
        /// Clears the waiting for future enqueued tasks.
        /// Waiting tasks will be aborted but not the current running task!
        /// </summary>
        public void ClearQueue()
        {
            // Operations already running keep going; waiting ones are skipped because they are no
            // longer in the set or in NextOperation.
            lock (_lockObject)
            {
                NextOperation = null;
                _notCanceledOperations.Clear();
            }
        }


        #region Static

        public static Task Run(Func<Task> asyncOperation, TaskQueue queue)
        {
            return queue.Run(asyncOperation);
        }


        #endregion
    }
}
