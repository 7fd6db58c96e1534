/*
 * A Border whose ShadowWidth, when still at its -1 default on Loaded, is taken from the
 * DefaultShadowWidth resource.
 */
using System.Windows;
using System.Windows.Controls;

namespace VELVAVIK.Framework.WPF.Controls
{
    public partial class ShadowBorder : Border
    {
        public static readonly DependencyProperty ShadowWidthProperty = 
            DependencyProperty.Register("ShadowWidth", typeof(int), typeof(ShadowBorder), new PropertyMetadata(-1));

        public ShadowBorder()
        {
            InitializeComponent();
            Loaded += ShadowBorder_Loaded;
        }

        private void ShadowBorder_Loaded(object sender, RoutedEventArgs e)
        {
            // -1 is the registered default and marks an unset width; any other value, set
            // explicitly, is kept. If no resource is found, TryFindResource gives null and the
            // unboxing cast throws.
            if (ShadowWidth == -1)
            {
                ShadowWidth = (int)this.TryFindResource("DefaultShadowWidth");
            }
        }

        public int ShadowWidth
        {
            get { return (int)GetValue(ShadowWidthProperty); }
            set { SetValue(ShadowWidthProperty, value); }
        }
    }
}
