/*
 * Wraps an Action<T> and an optional Func<T, bool> as a WPF command. The untyped ICommand members
 * check the argument with CommandHelper, cast it and call the typed members. CanExecuteChanged is
 * raised directly on the calling thread, either by hand or when a property registered through
 * ObservesProperty changes. The parameterless DelegateCommand adapts Action and Func<bool> by
 * ignoring the object argument.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using VELVAVIK.Framework.WPF.Command;

namespace VELVAVIK.Framework.WPF
{
    /// <summary>
    /// Command that runs an action; CanExecute asks the optional condition. With ObservesProperty,
    /// CanExecuteChanged is raised when an observed property changes.
    /// </summary>
    public class DelegateCommand<T> : UICommand, IDelegateCommand<T>
    {
        private readonly Action<T> _executeMethod;
        private readonly Func<T, bool> _canExecuteMethod;
        private readonly HashSet<string> _propertiesToObserve = new HashSet<string>();
        private INotifyPropertyChanged _inpc;

        public DelegateCommand(Action<T> executeMethod)
            : this(executeMethod, null)
        {
        }

        /// <summary>
        /// With a null canExecuteMethod, the typed CanExecute returns true for any parameter.
        /// </summary>
        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
        {
            _executeMethod = executeMethod;
            _canExecuteMethod = canExecuteMethod;
        }

        public override event EventHandler CanExecuteChanged;

        public void Execute(T parameter)
        {
            // Runs without checking CanExecute first, so callers decide whether to ask.
            _executeMethod(parameter);
        }

        public bool CanExecute(T parameter)
        {
            return _canExecuteMethod == null || _canExecuteMethod(parameter);
        }

        public override void Execute(object parameter)
        {
            // If CheckParameter rejects the argument, nothing runs. A null argument becomes
            // default(T) instead of being cast.
            if (CommandHelper.CheckParameter<T>(parameter))
                Execute(parameter == null ? default(T) : (T)parameter);
        }

        public override bool CanExecute(object parameter)
        {
            return CommandHelper.CheckParameter<T>(parameter) && CanExecute(parameter == null ? default(T) : (T)parameter);
        }

        public override void RaiseCanExecuteChanged()
        {
            // Invoked on the current thread with no dispatcher hop, unlike the async command.
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        public IDelegateCommand<T> ObservesProperty<TProperty>(Expression<Func<TProperty>> propertyExpression)
        {
            _inpc = _inpc.ObservesPropertyInternal(_propertiesToObserve, OnObservedPropertyChanged, propertyExpression);
            return this;
        }

        private void OnObservedPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only names added through ObservesProperty trigger a re-query.
            if (_propertiesToObserve.Contains(e.PropertyName))
                RaiseCanExecuteChanged();
        }
    }

    /// <summary>
    /// Command without a parameter.
    /// </summary>
    public class DelegateCommand : DelegateCommand<object>, IDelegateCommand
    {
        public DelegateCommand(Action executeMethod)
            : this(executeMethod, null)
        {
        }

        /// <summary>
        /// The null check keeps the base condition null, so the typed CanExecute returns true
        /// without calling anything.
        /// </summary>
        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
            : base(o => executeMethod(), canExecuteMethod == null ? (Func<object, bool>)null : o => canExecuteMethod())
        {
        }

        public void Execute()
        {
            Execute((object)null);
        }

        public bool CanExecute()
        {
            return CanExecute((object)null);
        }

        public new IDelegateCommand ObservesProperty<TProperty>(Expression<Func<TProperty>> propertyExpression)
        {
            // Hands the registration to the base, then returns this as IDelegateCommand for
            // chained calls.
            base.ObservesProperty(propertyExpression);
            return this;
        }
    }
}
