/*
 * Turns any property a binding can reach into a plain ValueChanged event. The constructor binds
 * the Value dependency property one way to the given path on the source. Every value the binding
 * pushes in runs OnValueChanged, which raises ValueChanged without the old or new value; readers
 * fetch the current value from the source themselves.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace VELVAVIK.Framework.WPF.Helper
{
    /// <summary>
    /// Watches a property (path) of an object through a binding and reports each change with
    /// ValueChanged.
    /// </summary>
    public sealed class PropertyChangeNotifier : DependencyObject
    {
        /// <summary>
        /// The change callback runs only when the effective value differs, so a source that
        /// re-raises an equal value raises no ValueChanged.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(object), typeof(PropertyChangeNotifier), new PropertyMetadata(null, OnValueChanged));

        public PropertyChangeNotifier(DependencyObject propertySource, PropertyPath property)
        {
            var binding = new Binding
            {
                Path = property,
                Mode = BindingMode.OneWay,
                Source = propertySource
            };
            // The first transfer happens inside the constructor, before any handler can subscribe,
            // so the initial value is never reported.
            BindingOperations.SetBinding(this, ValueProperty, binding);
        }

        public event EventHandler ValueChanged;

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var notifier = (PropertyChangeNotifier)d;
            notifier.ValueChanged?.Invoke(notifier, EventArgs.Empty);
        }
    }
}
