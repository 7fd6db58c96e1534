/*
 * Code-behind for the wizard window. Escape, Finish, Cancel and the window's own close button all
 * go through the Closing handler. That handler lets the selected page's Quit decide and cancels
 * the close when Quit returns false. After the window has closed, the current dispatcher is shut
 * down, which ends the Dispatcher.Run loop in Program.
 */
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls;
using VELVAVIK.Core.WPF.SharedUI.Controls;
using VELVAVIK.Setup.Sql.WPF.ViewModel;
using DevExpress.Xpf.Controls;
using VELVAVIK.Setup.Bootstrapper.Core.UI;
using System.Windows.Threading;

namespace VELVAVIK.Setup.Sql.WPF.Views
{
    /// <summary>
    /// Interaction logic for WizardView.xaml
    /// </summary>
    public partial class WizardView : VELVAVIKWindow
    {
        public WizardViewModel ViewModel { get { return DataContext as WizardViewModel; } }

        public WizardView()
        {
            InitializeComponent();

            PreviewKeyDown += (sender, e) =>
            {
                if (e.Key == System.Windows.Input.Key.Escape)
                {
                    Close();
                }
            };

            Closing += (sender, e) =>
            {
                // The selected item must be a WizardPageViewModelBase; any other item makes this
                // cast throw.
                WizardPageViewModelBase selected = (WizardPageViewModelBase)this.WizardControl.SelectedItem;

                e.Cancel = !selected.Quit();
            };

            // Closed is raised on the UI thread, so CurrentDispatcher is the one Program is
            // running.
            Closed += (sender, e) => Dispatcher.CurrentDispatcher.InvokeShutdown();
        }

        /// <summary>
        /// Finish and Cancel close the window, so the selected page's Quit decides through the
        /// Closing handler.
        /// </summary>
        private void WizardControl_Finish(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Close();
        }

        private void WizardControl_Cancel(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Close();
        }
    }
}
