/*
 * Object-parameter command adding parameterless Execute and CanExecute, with ObservesProperty
 * re-declared to return this non-generic type.
 */
namespace VELVAVIK.Framework.WPF
{
    using System;
    using System.Linq.Expressions;
    using System.Windows.Input;

    public interface IDelegateCommand : IDelegateCommand<object>, IUICommand, ICommand
    {
        new void Execute();

        bool CanExecute();

        new IDelegateCommand ObservesProperty<TProperty>(Expression<Func<TProperty>> propertyExpression);
    }
}
