/*
 * Contract for a region that holds one ViewModel and hands out standalone presenters for
 * ViewModels.
 */
namespace VELVAVIK.Framework.MVVM
{
    public interface IViewModelRegion
    {
        StandalonePresenter GetStandalonePresenterForViewModel(ViewModelBase viewModel);

        ViewModelBase ViewModel { get; }
    
        bool ClearContentOnHiding { get; }
    }
}
