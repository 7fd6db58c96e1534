/*
 * Negates a boolean in both directions, which suits two-way bindings. A null or non-bool value
 * throws when it is unboxed, and targetType, parameter and culture are ignored.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace VELVAVIK.Framework.WPF.Converter
{
    /// <summary>
    /// Inverts a boolean value, in both directions.
    /// </summary>
    public class BooleanInverterConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }
    }
}
