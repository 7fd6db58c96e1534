using System;
using System.Windows;
using System.Windows.Data;

namespace VELVAVIK.Framework.WPF.Helper
{
    /// <summary>
    /// Beobachtet eine Eigenschaft (Pfad) eines Objekts über eine Bindung und meldet jede Änderung mit ValueChanged.
    /// Die Quelle wird nur schwach gehalten.
    /// </summary>
    public sealed class PropertyChangeNotifier : DependencyObject, IDisposable
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(object), typeof(PropertyChangeNotifier), new PropertyMetadata(null, OnValueChanged));

        private readonly WeakReference _propertySource;

        public PropertyChangeNotifier(DependencyObject propertySource, PropertyPath property)
        {
            if (propertySource == null)
                throw new ArgumentNullException(nameof(propertySource));
            if (property == null)
                throw new ArgumentNullException(nameof(property));

            _propertySource = new WeakReference(propertySource);
            var binding = new Binding
            {
                Path = property,
                Mode = BindingMode.OneWay,
                Source = propertySource
            };
            BindingOperations.SetBinding(this, ValueProperty, binding);
        }

        public event EventHandler ValueChanged;

        public DependencyObject PropertySource
        {
            get { return _propertySource.IsAlive ? (DependencyObject)_propertySource.Target : null; }
        }

        public object Value
        {
            get { return GetValue(ValueProperty); }
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var notifier = (PropertyChangeNotifier)d;
            notifier.ValueChanged?.Invoke(notifier, EventArgs.Empty);
        }

        public void Dispose()
        {
            BindingOperations.ClearBinding(this, ValueProperty);
        }
    }
}
