/*
 * Holds view models grouped by their exact runtime type, with one HashSet per type created on
 * first use. Adding, listing and searching all go through GetViewModelSet, and Dispose disposes
 * every stored view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VELVAVIK.Framework.MVVM
{
    public class ViewModelStore : IDisposable
    {
        private IDictionary<Type, HashSet<ViewModelBase>> _viewModelStore = new Dictionary<Type, HashSet<ViewModelBase>>();

        public IList<T> GetAllViewModels<T>() where T : ViewModelBase
        {
            // Only the bucket for exactly typeof(T) is read. Instances of subclasses sit under
            // their own runtime type and are not returned.
            return GetViewModelSet(typeof(T)).OfType<T>().ToList();
        }

        public IList<ViewModelBase> GetAllViewModels(Type viewModelType)
        {
            return GetViewModelSet(viewModelType).ToList();
        }

        public void AddViewModel(ViewModelBase viewModel)
        {
            // The key is the runtime type, not a base type. Adding an instance that is already
            // stored is ignored, as decided by ViewModelBase's equality.
            GetViewModelSet(viewModel.GetType()).Add(viewModel);
        }

        public IEnumerable<T> FindViewModel<T>(Predicate<T> findCondition = null) where T : ViewModelBase
        {
            // The cast to T cannot fail, because the bucket for typeof(T) only receives objects
            // whose GetType() is typeof(T).
            return FindViewModel(typeof(T), findCondition != null ? vm => findCondition((T)vm) : (Predicate<ViewModelBase>)null).OfType<T>();
        }

        public IEnumerable<ViewModelBase> FindViewModel(Type viewModelType, Predicate<ViewModelBase> findCondition = null)
        {
            var viewModelSet = GetViewModelSet(viewModelType);
            if (findCondition != null)
                return viewModelSet.Where(vm => findCondition(vm));
            else
                return viewModelSet;
        }

        private HashSet<ViewModelBase> GetViewModelSet(Type viewModelType)
        {
            HashSet<ViewModelBase> viewModelSet;
            // A miss stores a new empty set, so even plain queries add a dictionary entry for the
            // type.
            if (!_viewModelStore.TryGetValue(viewModelType, out viewModelSet))
            {
                viewModelSet = new HashSet<ViewModelBase>();
                _viewModelStore[viewModelType] = viewModelSet;
            }
            return viewModelSet;

        }



        public void Dispose()
        {
            foreach (var item in _viewModelStore.Values)
            {
                foreach (ViewModelBase viewModelBase in item)
                {
                    viewModelBase.Dispose();
                }
            }
        }
    }
}
