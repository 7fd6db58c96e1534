using System;
using System.Windows;
using System.Windows.Threading;

namespace VELVAVIK.Framework.WPF
{
    public class UserSelectionChangedEventArgs : RoutedEventArgs
    {
        public UserSelectionChangedEventArgs(RoutedEvent routedEvent, object source)
            : base(routedEvent, source)
        {
        }
    }

    public class UserTextChangingEventArgs : RoutedEventArgs
    {
        public UserTextChangingEventArgs(RoutedEvent routedEvent, object source)
            : base(routedEvent, source)
        {
        }
    }

    public class UserValueChangedEventArgs : RoutedEventArgs
    {
        public UserValueChangedEventArgs(RoutedEvent routedEvent, object source)
            : base(routedEvent, source)
        {
        }
    }

    /// <summary>
    /// Merkt sich, dass eine Änderung an einem Element vom Benutzer ausgeht (z.B. ein Klick). Die Markierung gilt,
    /// bis der Dispatcher die laufende Benutzeraktion abgearbeitet hat (ContextIdle).
    /// </summary>
    public static class UserEvents
    {
        private static readonly DependencyProperty HasUserChangedProperty =
            DependencyProperty.RegisterAttached("HasUserChanged", typeof(bool), typeof(UserEvents), new PropertyMetadata(false));

        /// <param name="element">Element, dessen nächste Änderung als Benutzeränderung gilt.</param>
        /// <param name="userEventArgs">Das Benutzerereignis; ein bereits behandeltes Ereignis markiert nichts.</param>
        /// <param name="hasUserChanged">True markiert, false nimmt die Markierung zurück.</param>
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
