/*
 * Fills LoadingColor, when it is still unset at load, from the resource keyed
 * "DefaultLoadingBorderColor".
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace VELVAVIK.Core.WPF.SharedUI.Common.Controls
{
    public partial class LoadingBorder : Border
    {
        public static readonly DependencyProperty LoadingColorProperty = DependencyProperty.Register(
           "LoadingColor", typeof(Color), typeof(LoadingBorder));

        public LoadingBorder()
        {
            InitializeComponent();
            // The lookup waits for Loaded because resource lookup walks up the element tree, which
            // the control joins only after construction.
            Loaded += LoadingBorder_Loaded;
        }

        private void LoadingBorder_Loaded(object sender, RoutedEventArgs e)
        {
            // default(Color) has all channels zero, so an explicitly set all-zero color is also
            // replaced.
            if (LoadingColor == default(Color))
            {
                LoadingColor = (Color)TryFindResource("DefaultLoadingBorderColor");
            }
        }

        public Color LoadingColor
        {
            get { return (Color)GetValue(LoadingColorProperty); }
            set { SetValue(LoadingColorProperty, value); }
        }
    } 
}
