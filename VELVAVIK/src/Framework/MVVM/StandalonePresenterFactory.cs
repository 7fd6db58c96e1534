/*
 * Caches one StandalonePresenter per view model in a ConditionalWeakTable under a lock. The first
 * request looks up the view type, creates the presenter, registers the view model and initializes
 * it, and later requests return the cached presenter. The view model's Disposing event removes the
 * entry, so a request after disposal builds a fresh presenter.
 */
using System.Runtime.CompilerServices;

namespace VELVAVIK.Framework.MVVM
{
    /// <summary>
    /// Creates the presenter with the registered view for a view model; until the view model is disposed,
    /// the same presenter is returned again.
    /// </summary>
    public class StandalonePresenterFactory
    {
        public static readonly StandalonePresenterFactory Default = new StandalonePresenterFactory();

        private readonly ConditionalWeakTable<ViewModelBase, StandalonePresenter> _presenterByViewModel = new ConditionalWeakTable<ViewModelBase, StandalonePresenter>();

        private readonly object _lockObject = new object();

        public StandalonePresenter GetOrCreatePresenter(ViewModelBase viewModel, StandalonePresenter parentPresenter)
        {
            lock (_lockObject)
            {
                StandalonePresenter presenter;
                if (_presenterByViewModel.TryGetValue(viewModel, out presenter))
                {
                    return presenter;
                }

                // Needs MVVMBootstrapper.Initialize to have set the manager first. An unmapped
                // view model throws here, before anything is cached.
                var viewType = MVVMApplication.ViewDependencyManager.GetViewType(viewModel.GetType());
                presenter = new StandalonePresenter(viewType, parentPresenter);

                presenter.RegisterViewModel(viewModel);
                presenter.Initialize();

                _presenterByViewModel.Add(viewModel, presenter);
                ((IViewModel)viewModel).Disposing += (s, e) =>
                {
                    lock (_lockObject)
                    {
                        _presenterByViewModel.Remove(viewModel);
                    }
                };

                return presenter;
            }
        }
    }
}
