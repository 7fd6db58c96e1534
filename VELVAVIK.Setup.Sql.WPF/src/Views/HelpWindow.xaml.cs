using System.Windows;

namespace VELVAVIK.Setup.Sql.WPF.Views
{
    /// <summary>
    /// Lists the command line switches of the setup; Burn's own and those of InputParameters.
    /// </summary>
    public partial class HelpWindow : Window
    {
        public HelpWindow()
        {
            InitializeComponent();
        }
    }
}
