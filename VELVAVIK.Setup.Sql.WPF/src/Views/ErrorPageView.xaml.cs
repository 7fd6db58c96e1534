using System.Windows.Controls;

namespace VELVAVIK.Setup.Sql.WPF.Views
{
    /// <summary>
    /// Interaction logic for ErrorPageView.xaml
    /// </summary>
    public partial class ErrorPageView : UserControl
    {
        public ErrorPageView()
        {
            InitializeComponent();
        }
    }
}
