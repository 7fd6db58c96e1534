/*
 * Wraps a Func<T, Task> as a WPF command. ExecuteAsync sets IsRunning around the awaited task and
 * keeps that task in CompleteTask, while the untyped Execute starts a run and hands its errors to
 * ObserveErrors. CanExecuteChanged and the IsRunning notifications go through
 * RunOnOutputDispatcher, which runs them inline on the dispatcher's thread and queues them
 * otherwise. ObservesProperty links property names to CanExecuteChanged. The parameterless
 * subclass adapts plain delegates by ignoring the object argument.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows.Threading;
using VELVAVIK.Framework.Threading;
using VELVAVIK.Framework.WPF.Command;

namespace VELVAVIK.Framework.WPF
{
    /// <summary>
    /// Command that runs an async action. IsRunning is set while it runs; the events are raised through
    /// the output dispatcher when one is given.
    /// </summary>
    public class AsyncDelegateCommand<T> : UICommand, IAsyncDelegateCommand<T>
    {
        private readonly Func<T, Task> _executeMethod;
        private readonly Func<T, bool> _canExecuteMethod;
        private readonly Dispatcher _outputDispatcher;
        private readonly HashSet<string> _propertiesToObserve = new HashSet<string>();
        private INotifyPropertyChanged _inpc;
        private bool _isRunning;
        /// <summary>
        /// Starts as an already completed task, so CompleteTask can be awaited before the first
        /// run.
        /// </summary>
        private Task _completeTask = Task.FromResult(true);

        public AsyncDelegateCommand(Func<T, Task> executeMethod, Func<T, bool> canExecuteMethod, Dispatcher outputDispatcher)
        {
            _executeMethod = executeMethod;
            _canExecuteMethod = canExecuteMethod;
            _outputDispatcher = outputDispatcher;
        }

        public override event EventHandler CanExecuteChanged;

        public event EventHandler IsRunningChanged;

        public bool IsRunning
        {
            get { return _isRunning; }
            private set
            {
                // Repeated sets to the same value raise nothing.
                if (_isRunning == value)
                    return;
                // The field changes at once on the calling thread, and only the notifications may
                // be queued to the output dispatcher.
                _isRunning = value;
                RunOnOutputDispatcher(() =>
                {
                    RaisePropertyChanged(nameof(IsRunning));
                    IsRunningChanged?.Invoke(this, EventArgs.Empty);
                });
            }
        }

        /// <summary>
        /// The task of the last run.
        /// </summary>
        public Task CompleteTask
        {
            get { return _completeTask; }
        }

        public async Task ExecuteAsync(T parameter)
        {
            IsRunning = true;
            // If the delegate throws synchronously, finally still resets IsRunning and the
            // exception surfaces through the returned task.
            try
            {
                // CompleteTask is assigned before the await, so observers see the current run
                // while it is in progress.
                _completeTask = _executeMethod(parameter);
                await _completeTask;
            }
            finally
            {
                IsRunning = false;
            }
        }

        public bool CanExecute(T parameter)
        {
            return _canExecuteMethod == null || _canExecuteMethod(parameter);
        }

        public override bool CanExecute(object parameter)
        {
            // CheckParameter filters the argument first, and a null parameter becomes default(T)
            // instead of being cast.
            return CommandHelper.CheckParameter<T>(parameter) && CanExecute(parameter == null ? default(T) : (T)parameter);
        }

        /// <summary>
        /// ICommand.Execute starts the run without waiting for its end.
        /// </summary>
        public override void Execute(object parameter)
        {
            // A parameter rejected by CheckParameter makes this call do nothing.
            if (CommandHelper.CheckParameter<T>(parameter))
                ExecuteAsync(parameter == null ? default(T) : (T)parameter).ObserveErrors();
        }

        public override void RaiseCanExecuteChanged()
        {
            RunOnOutputDispatcher(() => CanExecuteChanged?.Invoke(this, EventArgs.Empty));
        }

        public IAsyncDelegateCommand<T> ObservesProperty<TProperty>(Expression<Func<TProperty>> propertyExpression)
        {
            // Returning this lets calls be chained to observe several properties.
            _inpc = _inpc.ObservesPropertyInternal(_propertiesToObserve, OnObservedPropertyChanged, propertyExpression);
            return this;
        }

        private void OnObservedPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Changes to property names that were never registered are ignored.
            if (_propertiesToObserve.Contains(e.PropertyName))
                RaiseCanExecuteChanged();
        }

        private void RunOnOutputDispatcher(Action action)
        {
            // Without a dispatcher, the action runs inline on the caller's thread. BeginInvoke
            // does not wait, so the event may be raised after this method returns.
            if (_outputDispatcher == null || _outputDispatcher.CheckAccess())
                action();
            else
                _outputDispatcher.BeginInvoke(action);
        }
    }

    /// <summary>
    /// Async command without a parameter.
    /// </summary>
    public class AsyncDelegateCommand : AsyncDelegateCommand<object>, IAsyncDelegateCommand
    {
        /// <summary>
        /// A null canExecuteMethod stays null, so the typed CanExecute then returns true without
        /// calling anything.
        /// </summary>
        public AsyncDelegateCommand(Func<Task> executeMethod, Func<bool> canExecuteMethod, Dispatcher outputDispatcher)
            : base(o => executeMethod(), canExecuteMethod == null ? (Func<object, bool>)null : o => canExecuteMethod(), outputDispatcher)
        {
        }

        public Task ExecuteAsync()
        {
            return ExecuteAsync(null);
        }

        public bool CanExecute()
        {
            return CanExecute((object)null);
        }

        public new IAsyncDelegateCommand ObservesProperty<TProperty>(Expression<Func<TProperty>> propertyExpression)
        {
            // Calls the base to register the property, then returns this typed as
            // IAsyncDelegateCommand for chaining.
            base.ObservesProperty(propertyExpression);
            return this;
        }
    }
}
