using System.Windows.Controls;

namespace VELVAVIK.Setup.Sql.WPF.Views
{
    /// <summary>
    /// Interaction logic for FinishedPageView.xaml
    /// </summary>
    public partial class FinishedPageView : UserControl
    {
        public FinishedPageView()
        {
            InitializeComponent();
        }
    }
}
