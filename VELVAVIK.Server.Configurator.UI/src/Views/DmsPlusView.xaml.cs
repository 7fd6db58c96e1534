/*
 * A user control bound to its injected DmsPlusViewModel that exposes its ribbon through
 * IContextualRibbonPageOwner.
 */
using System.Windows.Controls;
using DevExpress.Xpf.Ribbon;
using VELVAVIK.Server.Configurator.UI.ViewModels;

namespace VELVAVIK.Server.Configurator.UI.Views
{
    public partial class DmsPlusView : UserControl, IContextualRibbonPageOwner
    {
        public DmsPlusView(DmsPlusViewModel viewModel)
        {
            InitializeComponent();

            DataContext = viewModel;

            // ribbonControl is the named XAML element and exists only after InitializeComponent.
            ContextualRibbonControl = ribbonControl;
        }

        public RibbonControl ContextualRibbonControl { get; }
    }
}
