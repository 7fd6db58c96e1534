using System;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Reflection;
using System.Windows.Data;

namespace VELVAVIK.Server.Configurator.UI.Converters
{
    /// <summary>
    /// Shows an enum value by the name of its Display attribute, or by its own name when it has
    /// none (for example a number no member carries).
    /// </summary>
    public class EnumDisplayNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Enum enumValue)
            {
                FieldInfo field = enumValue.GetType().GetField(enumValue.ToString());
                DisplayAttribute display = field?.GetCustomAttribute<DisplayAttribute>();

                return display?.GetName() ?? enumValue.ToString();
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
