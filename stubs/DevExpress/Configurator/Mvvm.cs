// Stand-in for DevExpress.Mvvm (DevExpress MVVM framework, not served), the members the server
// configurator UI uses: ViewModelBase raises PropertyChanged from SetProperty, the message box
// service contract with its extension methods and enums, and commands that re-query CanExecute
// through the WPF CommandManager, AsyncCommand refusing to run again while its task is running.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace DevExpress.Mvvm
{
	public abstract class ViewModelBase : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>Stores the value and raises PropertyChanged; false when the value was already set.</summary>
		protected bool SetProperty<T>(ref T storage, T value, string propertyName)
		{
			if (EqualityComparer<T>.Default.Equals(storage, value))
				return false;
			storage = value;
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
			return true;
		}
	}

	// The numbers are those of MessageBoxButton, MessageBoxImage and MessageBoxResult.
	public enum MessageButton
	{
		OK = (int)MessageBoxButton.OK,
		YesNo = (int)MessageBoxButton.YesNo
	}

	public enum MessageIcon
	{
		Error = (int)MessageBoxImage.Error,
		Question = (int)MessageBoxImage.Question,
		Information = (int)MessageBoxImage.Information
	}

	public enum MessageResult
	{
		None = (int)MessageBoxResult.None,
		Yes = (int)MessageBoxResult.Yes,
		No = (int)MessageBoxResult.No
	}

	public interface IMessageBoxService
	{
		MessageResult Show(string messageBoxText, string caption, MessageButton button, MessageIcon icon, MessageResult defaultResult);
	}

	public static class MessageBoxServiceExtensions
	{
		public static MessageResult ShowMessage(this IMessageBoxService service, string messageBoxText, string caption, MessageButton button, MessageIcon icon, MessageResult defaultResult)
		{
			return service.Show(messageBoxText, caption, button, icon, defaultResult);
		}

		public static MessageResult ShowMessage(this IMessageBoxService service, string messageBoxText, string caption, MessageButton button, MessageIcon icon)
		{
			return service.Show(messageBoxText, caption, button, icon, MessageResult.None);
		}
	}

	public abstract class CommandBase : ICommand
	{
		private readonly Func<bool> _canExecuteMethod;

		protected CommandBase(Func<bool> canExecuteMethod)
		{
			_canExecuteMethod = canExecuteMethod;
		}

		public event EventHandler CanExecuteChanged
		{
			add { CommandManager.RequerySuggested += value; }
			remove { CommandManager.RequerySuggested -= value; }
		}

		public virtual bool CanExecute(object parameter)
		{
			return _canExecuteMethod == null || _canExecuteMethod();
		}

		public abstract void Execute(object parameter);
	}

	public class DelegateCommand : CommandBase
	{
		private readonly Action _executeMethod;

		public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
			: base(canExecuteMethod)
		{
			_executeMethod = executeMethod;
		}

		public override void Execute(object parameter)
		{
			if (CanExecute(parameter))
				_executeMethod();
		}
	}

	public class AsyncCommand : CommandBase
	{
		private readonly Func<Task> _executeMethod;
		private bool _isExecuting;

		public AsyncCommand(Func<Task> executeMethod, Func<bool> canExecuteMethod)
			: base(canExecuteMethod)
		{
			_executeMethod = executeMethod;
		}

		public override bool CanExecute(object parameter)
		{
			return !_isExecuting && base.CanExecute(parameter);
		}

		public override async void Execute(object parameter)
		{
			if (!CanExecute(parameter))
				return;

			_isExecuting = true;
			CommandManager.InvalidateRequerySuggested();
			try
			{
				await _executeMethod();
			}
			finally
			{
				_isExecuting = false;
				CommandManager.InvalidateRequerySuggested();
			}
		}
	}
}
