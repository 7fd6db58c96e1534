using VELVAVIK.Framework.WPF;
using System;
using System.Windows;
using System.Windows.Controls;

namespace VELVAVIK.Framework.MVVM
{
    /// <summary>
    /// Basisklasse für alle ViewModelKontexte die sich auf eine bestimmte View beziehen
    /// </summary>
    public abstract class ViewModelContextBase : ObservableObject, IViewModelContext
    {
        /// <summary>
        /// Every context is bound to exactly one view model; a null view model is rejected.
        /// </summary>
        public ViewModelContextBase(IViewModel viewModel)
        {
            _viewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
        }

        protected IViewModel ViewModel
        {
            get { return _viewModel; }
        }
        private readonly IViewModel _viewModel;
    }
}
