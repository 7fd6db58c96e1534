/*
 * A process-wide singleton that creates tasks with fault reporting already attached. Create
 * returns unstarted tasks for the caller to Start, while Run builds the same tasks and starts
 * them. Both go through ObserveErrors, which adds a continuation that reports faults through the
 * Error event after InvokeError unwraps single-exception aggregates. For tasks whose result is
 * itself a Task, the continuation reaches into the result so that faults of the inner task are
 * observed as well.
 */
using VELVAVIK.Framework.Reflection;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace VELVAVIK.Framework.Threading
{
    /// <summary>
    /// StartNew, etc sollten nicht mehr benötigt werden
    /// 
    /// var factory = VELVAVIKTaskFactory.Instance;
    /// Task task = factory.Create(() => {...});
    /// task.Start();
    /// await task;
    /// </summary>
    public class VELVAVIKTaskFactory
    {
        /// <summary>
        /// Private, so the only instance comes from Instance.
        /// </summary>
        private VELVAVIKTaskFactory()
        {

        }

        /// <summary>
        /// Handlers receive the failed task and its exception. Reading t.Exception in the
        /// continuations marks the fault as observed even when no handler is subscribed.
        /// </summary>
        public event TaskError Error;

        private static object _lockObject = new object();

        private static VELVAVIKTaskFactory _instance = null;

        public static VELVAVIKTaskFactory Instance
        {
            get
            {
                // The outer check skips the lock once the instance exists. The inner check stops
                // two threads that both passed the outer check from creating two instances.
                if (_instance == null)
                {
                    lock (_lockObject)
                    {
                        if (_instance == null)
                        {
                            _instance = new VELVAVIKTaskFactory();
                        }
                    }
                }
                return _instance;
            }
        }

        #region mit CreateTask starten

        /// <summary>
        /// [DE] Erstellt ein Task und registriert einen ContinueWith, der evtl. eine exception mit OnError weitergeben (wenn das ausgeführte Task auch kein ContinueWith hat). Unhandled exception werden ebenfalls aufgefangen.
        /// [EN] Creates a task and configures a ContinueWith that may execute a OnException (when there is no ContinueWith within the task this task will be executed). unhandled exceptions will be catched too.
        /// </summary>
        /// <param name="action">The code to be executed within the task.</param>
        /// <returns>The task.</returns>
        public Task Create(Action action)
        {
            // The task is not started. Its continuation is registered now, so it reports the fault
            // whenever the caller's Start leads to one.
            var task = new Task(action);
            ObserveErrors(task);
            return task;
        }

        public Task Create(Action action, CancellationToken cancellationToken)
        {
            // Cancellation ends the task in the Canceled state, which every continuation here
            // excludes, so cancellation never raises Error.
            var task = new Task(action, cancellationToken);
            ObserveErrors(task);
            return task;
        }

        public Task Create(Action action, TaskCreationOptions options)
        {
            var task = new Task(action, options);
            ObserveErrors(task);
            return task;
        }

        public Task Create(Action action, CancellationToken cancellationToken, TaskCreationOptions options)
        {
            var task = new Task(action, cancellationToken, options);
            ObserveErrors(task);
            return task;
        }

        public Task<TResult> Create<TResult>(Func<TResult> action)
        {
            var task = new Task<TResult>(action);
            ObserveErrors(task);
            return task;
        }

        public Task<TResult> Create<TResult>(Func<TResult> action, CancellationToken cancellationToken)
        {
            var task = new Task<TResult>(action, cancellationToken);
            ObserveErrors(task);
            return task;
        }

        public Task<TResult> Create<TResult>(Func<TResult> action, TaskCreationOptions options)
        {
            var task = new Task<TResult>(action, options);
            ObserveErrors(task);
            return task;
        }

        public Task<TResult> Create<TResult>(Func<TResult> action, CancellationToken cancellationToken, TaskCreationOptions options)
        {
            var task = new Task<TResult>(action, cancellationToken, options);
            ObserveErrors(task);
            return task;
        }

        #endregion

        #region Starting Tasks

        /// <summary>
        /// Built like the matching Create overload, but started at once via RunIntern on the
        /// current TaskScheduler.
        /// </summary>
        public Task Run(Action action)
        {
            var task = new Task(action);
            RunIntern(task);
            return task;
        }

        public Task Run(Action action, CancellationToken cancellationToken)
        {
            var task = new Task(action, cancellationToken);
            RunIntern(task);
            return task;
        }

        public Task Run(Action action, TaskCreationOptions options)
        {
            var task = new Task(action, options);
            RunIntern(task);
            return task;
        }

        public Task Run(Action action, CancellationToken cancellationToken, TaskCreationOptions options)
        {
            var task = new Task(action, cancellationToken, options);
            RunIntern(task);
            return task;
        }

        public Task<TResult> Run<TResult>(Func<TResult> action)
        {
            var task = new Task<TResult>(action);
            RunIntern(task);
            return task;
        }

        public Task<TResult> Run<TResult>(Func<TResult> action, CancellationToken cancellationToken)
        {
            var task = new Task<TResult>(action, cancellationToken);
            RunIntern(task);
            return task;
        }

        public Task<TResult> Run<TResult>(Func<TResult> action, TaskCreationOptions options)
        {
            var task = new Task<TResult>(action, options);
            RunIntern(task);
            return task;
        }

        public Task<TResult> Run<TResult>(Func<TResult> action, CancellationToken cancellationToken, TaskCreationOptions options)
        {
            var task = new Task<TResult>(action, cancellationToken, options);
            RunIntern(task);
            return task;
        }

        #endregion

        private void RunIntern(Task task, bool preventRecursiveObserving = false)
        {
            ObserveErrors(task);

            // The error continuation is attached before Start.
            task.Start();
        }


        internal void ObserveErrors(Task task, bool preventRecursiveObserving = false)
        {
            // This matches results that are themselves tasks, for example Run<Task>(() =>
            // SomeAsync()). The outer task completes as soon as SomeAsync returns its task, so the
            // inner task's faults would otherwise go unreported.
            if (!preventRecursiveObserving && task.GetType().IsGenericType && typeof(Task).IsAssignableFrom(task.GetType().GetGenericArguments()[0]))
            {
                task.ContinueWith(t =>
                {
                    if (t.IsFaulted)
                    {
                        // With NotOnCanceled, this continuation runs only for faulted or completed
                        // tasks, and the faulted case is reported directly.
                        InvokeError(t, t.Exception);
                    }
                    // work with Task<Task> or Task<Task<TResult>>
                    else if (t is Task<Task>)
                    {
                        ((Task<Task>)t).Result.ObserveErrors();
                    }
                    else
                    {
                        // A Task<Task<int>> cannot be cast to Task<Task>, so the Result is read by
                        // name through reflection and then treated as a plain Task.
                        var innerTask = PropertyAccessor.GetProperty(t, "Result") as Task;
                        if (innerTask != null)
                            innerTask.ObserveErrors();
                    }

                }, TaskContinuationOptions.NotOnCanceled | TaskContinuationOptions.ExecuteSynchronously);
            }
            else
            {
                // NotOnRanToCompletion plus NotOnCanceled leaves only the Faulted case, so
                // t.Exception is never null here.
                task.ContinueWith(t => InvokeError(t, t.Exception), TaskContinuationOptions.NotOnRanToCompletion | TaskContinuationOptions.NotOnCanceled | TaskContinuationOptions.ExecuteSynchronously);
            }
        }

        private void InvokeError(Task task, Exception error)
        {
            // A single inner exception is passed unwrapped, so an aggregate holding one
            // InvalidOperationException is reported as that InvalidOperationException. With two or
            // more inner exceptions, the aggregate is kept.
            if (error is AggregateException && ((AggregateException)error).InnerExceptions.Count == 1)
                error = ((AggregateException)error).InnerException;

            // The handler is copied to a local so that an unsubscribe between the null check and
            // the call cannot make the call hit null.
            var handler = this.Error;
            if (handler != null)
                handler(task, error);
        }

        /// <summary>
        /// Signature of Error handlers: the failed task and the exception after unwrapping.
        /// </summary>
        public delegate void TaskError(Task task, Exception exception);

    }
}
