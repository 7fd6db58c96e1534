// Stand-in for DevExpress.Mvvm.UI (DevExpress MVVM behaviors, not served): KeyToCommand runs its
// command when its key gesture is pressed on the element it is attached to.
using System;
using System.Windows;
using System.Windows.Input;

namespace DevExpress.Mvvm.UI
{
	public interface IEventArgsConverter
	{
		object Convert(object sender, object args);
	}

	public class KeyToCommand : Freezable
	{
		public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(KeyToCommand));
		public static readonly DependencyProperty KeyGestureProperty = DependencyProperty.Register("KeyGesture", typeof(KeyGesture), typeof(KeyToCommand));

		private UIElement _associatedObject;

		public ICommand Command
		{
			get { return (ICommand)GetValue(CommandProperty); }
			set { SetValue(CommandProperty, value); }
		}

		public KeyGesture KeyGesture
		{
			get { return (KeyGesture)GetValue(KeyGestureProperty); }
			set { SetValue(KeyGestureProperty, value); }
		}

		public void Attach(UIElement element)
		{
			Detach();
			_associatedObject = element;
			element.KeyDown += OnKeyDown;
		}

		public void Detach()
		{
			if (_associatedObject != null)
				_associatedObject.KeyDown -= OnKeyDown;
			_associatedObject = null;
		}

		private void OnKeyDown(object sender, KeyEventArgs e)
		{
			if (KeyGesture != null && KeyGesture.Matches(sender, e))
				Invoke(sender, e);
		}

		protected virtual void Invoke(object sender, object eventArgs)
		{
			if (Command != null && Command.CanExecute(eventArgs))
				Command.Execute(eventArgs);
		}

		protected override Freezable CreateInstanceCore()
		{
			return (Freezable)Activator.CreateInstance(GetType());
		}
	}
}
