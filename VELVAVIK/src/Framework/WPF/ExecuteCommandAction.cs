/*
 * Runs a bound ICommand when its trigger fires. The Command and CommandParameter dependency
 * properties copy each new value into private fields through their change callbacks, and Invoke
 * works only from those fields. If the command's runtime type is DelegateCommand<T> and T derives
 * from EventCommandArgs<>, each call builds a fresh T from the event args and the parameter;
 * otherwise the parameter is passed unchanged.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace VELVAVIK.Framework.WPF
{
	public class ExecuteCommandAction : TriggerAction<FrameworkElement>
	{
		#region parameter wrapper

		public ICommand Command
		{
			get { return (ICommand)GetValue(CommandProperty); }
			set { SetValue(CommandProperty, value); }
		}

		public static readonly DependencyProperty CommandProperty =
			DependencyProperty.Register("Command", typeof(ICommand), typeof(ExecuteCommandAction), new PropertyMetadata(null, OnCommandChanged));


		public object CommandParameter
		{
			get { return GetValue(CommandParameterProperty); }
			set { SetValue(CommandParameterProperty, value); }
		}

		public static readonly DependencyProperty CommandParameterProperty =
			DependencyProperty.Register("CommandParameter", typeof(object), typeof(ExecuteCommandAction), new PropertyMetadata(null, OnCommandParameterChanged));

		#endregion parameter wrapper

		private Type _commandArgsType;
		private ICommand _command;
		private object _commandParameter;

		private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((ExecuteCommandAction)d).OnCommandBindingChanged(e);
		}

		private static void OnCommandParameterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((ExecuteCommandAction)d).OnCommandParameterBindingChanged(e);
		}

		private void OnCommandBindingChanged(DependencyPropertyChangedEventArgs e)
		{
			_command = (ICommand)e.NewValue;
			// The argument type is detected anew for each Command, and a null Command leaves it
			// unset.
			_commandArgsType = null;
			if (_command == null) return;
			var delegateCommandType = _command.GetType();
			// The exact runtime type is checked, so a class deriving from DelegateCommand<T> is
			// not recognised and gets the raw parameter.
			if (!(delegateCommandType.IsGenericType && delegateCommandType.GetGenericTypeDefinition() == typeof(DelegateCommand<>)))
				return;

			var delegateCommandArgsType = delegateCommandType.GetGenericArguments()[0];
			if (!IsEventCommandArgs(delegateCommandArgsType)) return;

			_commandArgsType = delegateCommandArgsType;
		}

		private void OnCommandParameterBindingChanged(DependencyPropertyChangedEventArgs e)
		{
			_commandParameter = e.NewValue;
		}

		protected override void Invoke(object parameter)
		{
			if (_command == null) return;
			var eventArgs = parameter as EventArgs;
			// The trigger's parameter must be EventArgs even when no argument type was detected.
			if (eventArgs == null)
				throw new NotSupportedException("Der übergebene Parameter ist nicht vom Typ EventArgs!");

			object commandArgs = _commandParameter;
			if (_commandArgsType != null)
				commandArgs = Activator.CreateInstance(_commandArgsType, parameter, _commandParameter);

			if (_command.CanExecute(commandArgs))
				_command.Execute(commandArgs);
		}

		private bool IsEventCommandArgs(Type delegateCommandArgs)
		{
			var args = delegateCommandArgs;
			// Base types are walked, so MyArgs deriving from EventCommandArgs<RoutedEventArgs>
			// matches on the second step.
			do
			{
				if (args.IsGenericType && args.GetGenericTypeDefinition().Equals(typeof(EventCommandArgs<>)))
					return true;

				args = args.BaseType;
			} while (args != null);

			return false;
		}

	}
}
