using System;
using System.Collections.Generic;
using System.Linq;

namespace VELVAVIK.Framework.MVVM
{
    /// <summary>
    /// Maps view model types to their view types. What is not found here is looked up in the parent
    /// manager.
    /// </summary>
    public class ViewDependencyManager
    {
        private readonly ViewDependencyManager _parentViewDependencyManager;

        private readonly IDictionary<Type, Type> _viewTypeByViewModelType = new Dictionary<Type, Type>();

        public ViewDependencyManager(ViewDependencyManager parentViewDependencyManager)
        {
            _parentViewDependencyManager = parentViewDependencyManager;

            // The root manager knows the default message box.
            if (_parentViewDependencyManager == null)
            {
                AddViewTypeMapping(typeof(DefaultMessageBoxView), typeof(DefaultMessageBoxViewModel));
            }
        }

        public Type DefaultMessageBoxViewModelType
        {
            get { return typeof(DefaultMessageBoxViewModel); }
        }

        public void AddViewTypeMapping(Type viewType, Type viewModelType)
        {
            _viewTypeByViewModelType[viewModelType] = viewType;
        }

        /// <summary>
        /// Returns the view type of a view model type; without a mapping of its own, the nearest base type's
        /// mapping applies.
        /// </summary>
        public Type GetViewType(Type viewModelType)
        {
            for (var type = viewModelType; type != null; type = type.BaseType)
            {
                Type viewType;
                if (_viewTypeByViewModelType.TryGetValue(type, out viewType))
                {
                    return viewType;
                }
            }

            if (_parentViewDependencyManager != null)
            {
                return _parentViewDependencyManager.GetViewType(viewModelType);
            }

            throw new InvalidOperationException("Für das ViewModel '" + viewModelType.FullName + "' ist keine View registriert.");
        }

        /// <summary>
        /// No presenter extensions are registered here, so there are no factories.
        /// </summary>
        public IEnumerable<Delegate> GetPresenterExtensionFactoriesByViewModelType(Type viewModelType)
        {
            return Enumerable.Empty<Delegate>();
        }
    }
}
