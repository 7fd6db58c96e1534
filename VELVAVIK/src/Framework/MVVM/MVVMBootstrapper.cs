using System.Windows;

namespace VELVAVIK.Framework.MVVM
{
    /// <summary>
    /// Starts an MVVM application: first Initialize with the ViewDependencyManager, then Run with the main
    /// view model.
    /// </summary>
    public static class MVVMBootstrapper
    {
        public static void Initialize(ViewDependencyManager viewDependencyManager)
        {
            MVVMApplication.ViewDependencyManager = viewDependencyManager;
        }

        /// <summary>
        /// Creates the view model's view, joins both through a presenter and shows the window.
        /// </summary>
        public static Window Run(ViewModelBase viewModel)
        {
            var presenter = StandalonePresenterFactory.Default.GetOrCreatePresenter(viewModel, null);
            presenter.ShowView(new DialogOrWindowShowingEventArgs(ShowStyle.Window, viewModel), null);

            return presenter.View as Window ?? Window.GetWindow(presenter.View);
        }
    }
}
