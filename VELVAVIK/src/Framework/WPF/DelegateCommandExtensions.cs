namespace VELVAVIK.Framework.WPF
{
	/// <summary>
	/// Provides common extension methods for <see cref="IDelegateCommand"/> and <see cref="IDelegateCommand{T}"/> interfaces.
	/// </summary>
	public static class DelegateCommandExtensions
	{
		/// <summary>
		/// Creates an asynchronous wrapper for this delegate command.
		/// </summary>
		/// <typeparam name="T">Type of the command parameter.</typeparam>
		/// <param name="this">The synchronous delegate command to be wrapped.</param>
		/// <param name="outputDispatcher">A dispatcher to transfer the task results to a specific thread. Optional.</param>
		/// <returns>New <c>IAsyncDelegateCommand&lt;T&gt;</c> implementation calling the synchronous <c>Execute</c> and <c>CanExecute</c> methods.</returns>
		public static IAsyncDelegateCommand<T> ToAsyncDelegateCommand<T>(this IDelegateCommand<T> @this, System.Windows.Threading.Dispatcher outputDispatcher)
		{
			// The lambda is marked async but contains no await, so the wrapped Execute runs
			// synchronously on the calling thread and the returned task is already complete when
			// it returns.
			var asyncCommand = (new AsyncDelegateCommand<T>(async (t) => @this.Execute(t), @this.CanExecute, outputDispatcher));
			// Forwards the inner command's CanExecuteChanged so bound controls re-query the
			// wrapper. The handler keeps the wrapper alive for as long as the inner command lives.
			@this.CanExecuteChanged += (sender, e) => asyncCommand.RaiseCanExecuteChanged();
			VELVAVIK.Framework.WPF.Command.CommandHelper.TransferUICommandProperties(@this, asyncCommand);

			return asyncCommand;
		}

		/// <summary>
		/// Same as the overload above with no output dispatcher.
		/// </summary>
		public static IAsyncDelegateCommand<T> ToAsyncDelegateCommand<T>(this IDelegateCommand<T> @this)
		{
			return ToAsyncDelegateCommand(@this, null);
		}

		/// <summary>
		/// Creates an asynchronous wrapper for this delegate command.
		/// </summary>
		/// <param name="this">The synchronous delegate command to be wrapped.</param>
		/// <param name="outputDispatcher">A dispatcher to transfer the task results to a specific thread. Optional.</param>
		/// <returns>New <c>IAsyncDelegateCommand</c> implementation calling the synchronous <c>Execute</c> and <c>CanExecute</c> methods.</returns>
		public static IAsyncDelegateCommand ToAsyncDelegateCommand(this IDelegateCommand @this, System.Windows.Threading.Dispatcher outputDispatcher)
		{
			// Runs the inner Execute synchronously inside an already completed task, as in the
			// generic overload.
			var asyncCommand = (new AsyncDelegateCommand(async () => @this.Execute(), @this.CanExecute, outputDispatcher));
			// Without this forwarding, bound controls would not re-query the wrapper when the
			// inner command changes.
			@this.CanExecuteChanged += (sender, e) => asyncCommand.RaiseCanExecuteChanged();
			VELVAVIK.Framework.WPF.Command.CommandHelper.TransferUICommandProperties(@this, asyncCommand);

			return asyncCommand;
		}

		public static IAsyncDelegateCommand ToAsyncDelegateCommand(this IDelegateCommand @this)
		{
			return ToAsyncDelegateCommand(@this, null);
		}
	}
}
