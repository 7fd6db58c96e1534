/*
 * Lets elements handle Tab, Shift+Tab and the number-pad keys through one tunneling routed event.
 * The first AddPreviewTabDownHandler call on an element sets a private attached flag and hooks the
 * element's PreviewKeyDown. For a matching key, that hook raises PreviewTabDown on the same
 * element with the KeyEventArgs wrapped in NumPadRoutedEventArgs. It then copies the Handled flag
 * back to the key press.
 */
using System.Windows;
using System.Windows.Input;

namespace VELVAVIK.Framework.WPF
{
    /// <summary>
    /// Args of the PreviewTabDown event; holds the key press that raised it.
    /// </summary>
    public class NumPadRoutedEventArgs : RoutedEventArgs
    {
        public NumPadRoutedEventArgs(RoutedEvent routedEvent, KeyEventArgs keyEventArgs)
            : base(routedEvent, keyEventArgs.OriginalSource)
        {
            KeyEventArgs = keyEventArgs;
        }

        public KeyEventArgs KeyEventArgs { get; private set; }
    }

    /// <summary>
    /// Reports Tab, Shift+Tab and the number pad's Enter and + as one tunneling event, PreviewTabDown.
    /// </summary>
    public static class NumPadRedirection
    {
        public static readonly RoutedEvent PreviewTabDownEvent =
            EventManager.RegisterRoutedEvent("PreviewTabDown", RoutingStrategy.Tunnel, typeof(NumPadRoutedEventHandler), typeof(NumPadRedirection));

        private static readonly DependencyProperty IsRedirectingProperty =
            DependencyProperty.RegisterAttached("IsRedirecting", typeof(bool), typeof(NumPadRedirection), new PropertyMetadata(false));

        public static void AddPreviewTabDownHandler(UIElement element, NumPadRoutedEventHandler handler, bool handledEventsToo)
        {
            // The flag makes sure PreviewKeyDown is hooked once per element; a second hook would
            // raise PreviewTabDown twice for each key press.
            if (!(bool)element.GetValue(IsRedirectingProperty))
            {
                element.SetValue(IsRedirectingProperty, true);
                // With handledEventsToo set, the redirection still runs after another handler has
                // marked the key handled; that state travels on in args.Handled.
                element.AddHandler(UIElement.PreviewKeyDownEvent, new KeyEventHandler(HandlePreviewKeyDown), true);
            }

            element.AddHandler(PreviewTabDownEvent, handler, handledEventsToo);
        }

        private static void HandlePreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.IsTabKey() || e.IsShiftTabKey() || e.IsNumPadKey())
            {
                // Handled is copied in so handlers added without handledEventsToo skip an already
                // handled key. Copying it back lets a PreviewTabDown handler mark the original key
                // press as handled.
                var args = new NumPadRoutedEventArgs(PreviewTabDownEvent, e) { Handled = e.Handled };
                ((UIElement)sender).RaiseEvent(args);
                e.Handled = args.Handled;
            }
        }
    }
}
