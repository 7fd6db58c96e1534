/*
 * Async command with an object parameter that adds parameterless ExecuteAsync and CanExecute, and
 * re-declares ObservesProperty to return this non-generic type for chaining.
 */
namespace VELVAVIK.Framework.WPF
{
    using System;
    using System.Linq.Expressions;
    using System.Threading.Tasks;
    using System.Windows.Input;

    public interface IAsyncDelegateCommand : IAsyncDelegateCommand<object>, IUICommand, ICommand
    {
        Task ExecuteAsync();

        bool CanExecute();

        new IAsyncDelegateCommand ObservesProperty<TProperty>(Expression<Func<TProperty>> propertyExpression);
    }
}
