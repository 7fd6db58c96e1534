using System.Windows.Controls;

namespace VELVAVIK.Setup.Sql.WPF.Views
{
    /// <summary>
    /// Interaction logic for ProgressPageView.xaml
    /// </summary>
    public partial class ProgressPageView : UserControl
    {
        public ProgressPageView()
        {
            InitializeComponent();
        }
    }
}
