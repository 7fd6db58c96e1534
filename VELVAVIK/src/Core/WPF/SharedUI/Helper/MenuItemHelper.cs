using System.Windows;
using System.Windows.Controls;

namespace VELVAVIK.Core.WPF.SharedUI.Helper {
    /// <summary>
    /// MenuItemHelper
    /// </summary>
    public class MenuItemHelper {
        /// <summary>
        /// Using a DependencyProperty as the backing store for ShowIconColumn.
        /// </summary>
        public static readonly DependencyProperty ShowIconColumnProperty =
            DependencyProperty.RegisterAttached("ShowIconColumn", typeof(bool), typeof(MenuItemHelper), new PropertyMetadata(true));

        /// <summary>
        /// Gets the ShowIconColumn property.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static bool GetShowIconColumn(MenuItem obj) {
            // Defaults to true, so a MenuItem keeps its icon column until this is set to false.
            // The accessors take only MenuItem, so XAML can attach this only to menu items.
            return (bool)obj.GetValue(ShowIconColumnProperty);
        }

        /// <summary>
        /// Sets the ShowIconColumn property.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="value"></param>
        public static void SetShowIconColumn(MenuItem obj, bool value) {
            obj.SetValue(ShowIconColumnProperty, value);
        }
    }
}
