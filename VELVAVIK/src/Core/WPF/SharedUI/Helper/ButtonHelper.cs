/*
 * Declares two attached CornerRadius properties for any ButtonBase, each with a typed static
 * getter and setter that reads or writes the value through the button's dependency property store.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace VELVAVIK.Core.WPF.SharedUI.Helper {
    public class ButtonHelper {
        /// <summary>
        /// Registered with empty metadata, so a button that never sets it reports the CornerRadius
        /// type's default, zero on every corner.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.RegisterAttached("CornerRadius", typeof(CornerRadius), typeof(ButtonHelper), new PropertyMetadata());

        public static CornerRadius GetCornerRadius(ButtonBase button) {
            return (CornerRadius)button.GetValue(CornerRadiusProperty);
        }

        public static void SetCornerRadius(ButtonBase button, CornerRadius value) {
            button.SetValue(CornerRadiusProperty, value);
        }

        /// <summary>
        /// Independent of CornerRadius, so a button can carry both values; it also falls back to
        /// zero corners when unset.
        /// </summary>
        public static readonly DependencyProperty DefaultButtonCornerRadiusProperty = DependencyProperty.RegisterAttached("DefaultButtonCornerRadius", typeof(CornerRadius), typeof(ButtonHelper), new PropertyMetadata());

        public static CornerRadius GetDefaultButtonCornerRadius(ButtonBase button) {
            return (CornerRadius)button.GetValue(DefaultButtonCornerRadiusProperty);
        }

        public static void SetDefaultButtonCornerRadius(ButtonBase button, CornerRadius value) {
            button.SetValue(DefaultButtonCornerRadiusProperty, value);
        }
    }
}
