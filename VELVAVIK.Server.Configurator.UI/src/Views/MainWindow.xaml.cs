/*
 * The themed main window binds its injected view model and passes it the XAML ribbon control,
 * which exists after InitializeComponent.
 */
using DevExpress.Xpf.Core;
using VELVAVIK.Server.Configurator.UI.ViewModels;

namespace VELVAVIK.Server.Configurator.UI.Views
{
    public partial class MainWindow : ThemedWindow
    {
        public MainWindow(MainWindowViewModel viewModel)
        {
            InitializeComponent();

            DataContext = viewModel;

            viewModel.RibbonControl = ribbonControl;
        }
    }
}
