/*
 * Synchronous command with a typed parameter; ObservesProperty takes a property expression and
 * returns the command for chaining.
 */
namespace VELVAVIK.Framework.WPF
{
    using System;
    using System.Linq.Expressions;
    using System.Windows.Input;

    public interface IDelegateCommand<T> : IUICommand, ICommand
    {
        void Execute(T parameter);

        bool CanExecute(T parameter);

        new IDelegateCommand<T> ObservesProperty<TProperty>(Expression<Func<TProperty>> propertyExpression);
    }
}
