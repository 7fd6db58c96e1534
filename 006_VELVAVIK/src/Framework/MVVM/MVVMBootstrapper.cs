using System.Windows;

namespace VELVAVIK.Framework.MVVM
{
    /// <summary>
    /// Startet eine MVVM-Anwendung: erst Initialize mit dem ViewDependencyManager, dann Run mit dem Haupt-ViewModel.
    /// </summary>
    public static class MVVMBootstrapper
    {
        public static void Initialize(ViewDependencyManager viewDependencyManager)
        {
            MVVMApplication.ViewDependencyManager = viewDependencyManager;
        }

        /// <summary>
        /// Erzeugt die zum ViewModel gehörende View, verbindet beide über einen Presenter und zeigt das Fenster an.
        /// </summary>
        public static Window Run(ViewModelBase viewModel)
        {
            var presenter = StandalonePresenterFactory.Default.GetOrCreatePresenter(viewModel, null);
            presenter.ShowView(new DialogOrWindowShowingEventArgs(ShowStyle.Window, viewModel), null);

            return presenter.View as Window ?? Window.GetWindow(presenter.View);
        }
    }
}
