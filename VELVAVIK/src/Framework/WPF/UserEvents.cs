using System;
using System.Windows;
using System.Windows.Threading;

namespace VELVAVIK.Framework.WPF
{
    public class UserSelectionChangedEventArgs : RoutedEventArgs
    {
    }

    public class UserTextChangingEventArgs : RoutedEventArgs
    {
    }

    public class UserValueChangedEventArgs : RoutedEventArgs
    {
    }

    /// <summary>
    /// Marks that a change of an element comes from the user (e.g. a click). The mark holds until the
    /// dispatcher has processed the current user action (ContextIdle).
    /// </summary>
    public static class UserEvents
    {
        private static readonly DependencyProperty HasUserChangedProperty =
            DependencyProperty.RegisterAttached("HasUserChanged", typeof(bool), typeof(UserEvents), new PropertyMetadata(false));

        /// <param name="element">Element whose next change counts as a user change.</param>
        /// <param name="userEventArgs">The user event; an event already handled marks nothing.</param>
        /// <param name="hasUserChanged">True sets the mark, false takes it back.</param>
        public static void MarkUserChanged(DependencyObject element, RoutedEventArgs userEventArgs, bool hasUserChanged)
        {
            if (hasUserChanged && userEventArgs != null && userEventArgs.Handled)
            {
                return;
            }

            element.SetValue(HasUserChangedProperty, hasUserChanged);

            if (hasUserChanged)
            {
                element.Dispatcher.BeginInvoke(new Action(() => element.ClearValue(HasUserChangedProperty)), DispatcherPriority.ContextIdle);
            }
        }

        public static bool HasUserChanged(DependencyObject element)
        {
            return (bool)element.GetValue(HasUserChangedProperty);
        }
    }
}
