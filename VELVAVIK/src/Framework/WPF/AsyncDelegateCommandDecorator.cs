using System;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace VELVAVIK.Framework.WPF
{
	/// <summary>
	/// Provides a default decorator implementation for <see cref="IAsyncDelegateCommand"/>s that can be inherited from.
	/// </summary>
	public abstract class AsyncDelegateCommandDecorator<T> : UICommandDecorator, IAsyncDelegateCommand<T>
	{
		/// <summary>
		/// Hides the base Inner with the typed interface. The cast holds because the constructor
		/// only accepts this type.
		/// </summary>
		public new IAsyncDelegateCommand<T> Inner { get => (IAsyncDelegateCommand<T>)base.Inner; }
		public AsyncDelegateCommandDecorator(IAsyncDelegateCommand<T> command) : base(command) { }

		#region IAsyncDelegateCommand

		/// <summary>
		/// Gets the <see cref="Task"/> corresponding to the currently running command execution.
		/// </summary>
		/// <returns>A running task if command currently executed, else the result of the last execution.</returns>
		public virtual Task CompleteTask { get => Inner.CompleteTask; }

		/// <summary>
		/// Occures when the <see cref="IsRunning"/> property has changed.
		/// </summary>
		public new virtual event EventHandler IsRunningChanged
		{
			// Handlers attach directly to the inner command, so the sender they receive is the
			// inner command, not this decorator.
			add { Inner.IsRunningChanged += value; }
			remove { Inner.IsRunningChanged -= value; }
		}

		/// <summary>
		/// Returns <c>true</c> if the attached asynchronous task is currently running, else <c>false</c>.
		/// </summary>
		public virtual bool IsRunning { get => Inner.IsRunning; }

		#endregion IAsyncDelegateCommand

		/// <summary>
		/// Executes the wrapped command as async Task.
		/// </summary>
		/// <param name="parameter">The command parameter.</param>
		/// <returns>An awaitable task.</returns>
		public virtual Task ExecuteAsync(T parameter) => Inner.ExecuteAsync(parameter);

		/// <summary>
		/// Verifies if the wrapped command can be executed.
		/// </summary>
		/// <param name="parameter">The command parameter.</param>
		/// <returns><c>true</c> if the command can be executed, else <c>false</c>.</returns>
		public virtual bool CanExecute(T parameter) => Inner.CanExecute(parameter);

		/// <summary>
		/// Returns the inner command, not this decorator, so chained calls continue on the
		/// undecorated instance.
		/// </summary>
		public virtual IAsyncDelegateCommand<T> ObservesProperty<TProperty>(Expression<Func<TProperty>> propertyExpression) => Inner.ObservesProperty(propertyExpression);
	}

	/// <summary>
	/// Non-generic variant built on the object parameter version. The inner command must implement
	/// IAsyncDelegateCommand, which is also what lets the generic base accept it.
	/// </summary>
	public abstract class AsyncDelegateCommandDecorator : AsyncDelegateCommandDecorator<object>, IAsyncDelegateCommand
	{
		/// <summary>
		/// The cast holds because only an IAsyncDelegateCommand can be passed to the constructor.
		/// </summary>
		public new IAsyncDelegateCommand Inner { get => (IAsyncDelegateCommand)base.Inner; }
		public AsyncDelegateCommandDecorator(IAsyncDelegateCommand command) : base(command) { }

		/// <summary>
		/// Adds the property of the specified expression to the collection of properties that raise the <c>CanExecuteChanged</c> event.
		/// </summary>
		/// <typeparam name="TProperty">The type of the returned property.</typeparam>
		/// <param name="propertyExpression">An expression referencing the returned property.</param>
		/// <returns>The current <see cref="IAsyncDelegateCommand"/> instance.</returns>
		public virtual new IAsyncDelegateCommand ObservesProperty<TProperty>(Expression<Func<TProperty>> propertyExpression) => Inner.ObservesProperty(propertyExpression);

		/// <summary>
		/// Executes the wrapped command as async Task.
		/// </summary>
		/// <returns>An awaitable task.</returns>
		public virtual Task ExecuteAsync() => Inner.ExecuteAsync();

		/// <summary>
		/// Verifies if the wrapped command can be executed.
		/// </summary>
		/// <returns><c>true</c> if the command can be executed, else <c>false</c>.</returns>
		public virtual bool CanExecute() => Inner.CanExecute();
	}
}
