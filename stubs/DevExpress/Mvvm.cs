// Stand-in for DevExpress.Mvvm.UI (DevExpress MVVM behaviors, not served): KeyToCommand keeps its
// command; Invoke runs the command.
using System.Windows;
using System.Windows.Input;

namespace DevExpress.Mvvm.UI
{
	public interface IEventArgsConverter
	{
		object Convert(object sender, object args);
	}

	public class KeyToCommand : DependencyObject
	{
		public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(KeyToCommand));

		public ICommand Command
		{
			get { return (ICommand)GetValue(CommandProperty); }
			set { SetValue(CommandProperty, value); }
		}

		protected virtual void Invoke(object sender, object eventArgs)
		{
			if (Command != null && Command.CanExecute(eventArgs))
				Command.Execute(eventArgs);
		}
	}
}
