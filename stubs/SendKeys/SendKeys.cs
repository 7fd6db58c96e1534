// Stand-in for System.Windows.Input.Test.SendKeys (WPF test helper, not served): Send raises
// PreviewKeyDown, KeyDown, PreviewKeyUp and KeyUp for one key on the element through the primary
// keyboard device. The modifier keys are not pressed for real, so handlers that read the keyboard
// see its actual modifier state; and as with any raised (not typed) key, WPF's own keyboard
// navigation does not react to it.
namespace System.Windows.Input.Test
{
	public static class SendKeys
	{
		public static void Send(UIElement element, Key key, ModifierKeys modifiers)
		{
			var source = PresentationSource.FromVisual(element);
			if (source == null)
				return;

			var previewKeyDown = Raise(element, source, key, Keyboard.PreviewKeyDownEvent, false);
			Raise(element, source, key, Keyboard.KeyDownEvent, previewKeyDown);
			var previewKeyUp = Raise(element, source, key, Keyboard.PreviewKeyUpEvent, false);
			Raise(element, source, key, Keyboard.KeyUpEvent, previewKeyUp);
		}

		// Returns whether a handler marked the event handled; a handled preview event reaches the
		// bubbling event already handled, as with typed keys.
		private static bool Raise(UIElement element, PresentationSource source, Key key, RoutedEvent routedEvent, bool handled)
		{
			var args = new KeyEventArgs(Keyboard.PrimaryDevice, source, Environment.TickCount, key) { RoutedEvent = routedEvent, Handled = handled };
			element.RaiseEvent(args);
			return args.Handled;
		}
	}
}
