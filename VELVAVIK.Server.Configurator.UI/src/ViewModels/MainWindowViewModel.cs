using System.Windows;
using DevExpress.Mvvm;
using DevExpress.Xpf.Ribbon;
using VELVAVIK.Server.Configurator.UI.Views;

namespace VELVAVIK.Server.Configurator.UI.ViewModels
{
    /// <summary>
    /// Hosts the configurator view as the window's content and carries its ribbon in the window's
    /// ribbon.
    /// </summary>
    public class MainWindowViewModel : ViewModelBase
    {
        private RibbonControl _ribbonControl;

        public MainWindowViewModel(DmsPlusView dmsPlusView, DmsPlusViewModel dmsPlusViewModel)
        {
            Content = dmsPlusView;

            // LoadDataAsync shows its own errors, so the load is started and not awaited.
            _ = dmsPlusViewModel.LoadDataAsync();
        }

        public DmsPlusView Content { get; }

        /// <summary>
        /// Set by the window once its ribbon exists: the view's ribbon is merged into it and then
        /// hidden, so its commands appear only once, in the window's ribbon.
        /// </summary>
        public RibbonControl RibbonControl
        {
            get { return _ribbonControl; }
            set
            {
                _ribbonControl = value;

                RibbonControl contextualRibbonControl = Content.ContextualRibbonControl;
                _ribbonControl.Merge(contextualRibbonControl);
                contextualRibbonControl.Visibility = Visibility.Collapsed;
            }
        }
    }
}
