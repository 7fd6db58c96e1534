using System;
using System.Windows;

namespace VELVAVIK.Framework.WPF
{
    /// <summary>
    /// Static class that provide initialization helpers for controls.
    /// </summary>
    public static class ControlInitializationHelper
    {
        /// <summary>
        /// Execute the action when the control is loaded.
        /// </summary>
        public static void DoWhenLoaded(this FrameworkElement control, Action action)
        {
            if(control == null)
                throw new ArgumentNullException("Das Control darf nicht null sein");
            // If the control is already loaded, the action runs synchronously here, because the
            // Loaded event would not fire again.
            if (control.IsLoaded)
            {
                action();
                return;
            }
            RoutedEventHandler loadedHandler = null;
            loadedHandler = (s2, e2) =>
            {
                action();
                // The handler removes itself so the action runs once, even though a control can be
                // loaded again after being unloaded.
                control.Loaded -= loadedHandler;
            };
            control.Loaded += loadedHandler;
        }

        /// <summary>
        /// Execute the action once when the control's visibility state is set to visible.
        /// </summary>
        public static void DoWhenVisible(UIElement control, Action action)
        {
            // Unlike the other helpers, this one has no null check, so a null control throws
            // NullReferenceException.
            if (control.IsVisible)
            {
                action();
                return;
            }

            DependencyPropertyChangedEventHandler visibleChangedHandler = null;
            visibleChangedHandler = (s2, e2) =>
            {
                // Changes to hidden are ignored, and the handler stays attached until the control
                // first becomes visible.
                if ((bool) e2.NewValue)
                {
                    action();
                    control.IsVisibleChanged -= visibleChangedHandler;
                }
            };
            control.IsVisibleChanged += visibleChangedHandler;
        }

        /// <summary>
        /// Execute the action not until a layout update was performed.
        /// </summary>
        public static void DoOnLayoutUpdated(FrameworkElement control, Action action)
        {
            if(control == null)
                throw new ArgumentNullException("Das Control darf nicht null sein");
            // No immediate check is made, so the action always waits for a LayoutUpdated event,
            // even when the control is already laid out.
            EventHandler layoutUpdatedHandler = null;
            layoutUpdatedHandler = (s2, e2) =>
            {
                // Layout passes that leave a zero width or height are skipped. If the control
                // never gets a size, the handler stays attached indefinitely.
                if (control.ActualWidth != 0 && control.ActualHeight != 0)
                {
                    action();
                    control.LayoutUpdated -= layoutUpdatedHandler;
                }
            };
            control.LayoutUpdated += layoutUpdatedHandler;
        }
    }
}
