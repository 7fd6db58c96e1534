using System;
using System.Collections.Generic;
using System.Linq;

namespace VELVAVIK.Framework.MVVM
{
    /// <summary>
    /// Verknüpft ViewModel-Typen mit ihren View-Typen und liefert die Fabriken der Presenter-Erweiterungen.
    /// Was hier nicht gefunden wird, wird beim übergeordneten Manager gesucht.
    /// </summary>
    public class ViewDependencyManager
    {
        private readonly ViewDependencyManager _parentViewDependencyManager;

        private readonly IDictionary<Type, Type> _viewTypeByViewModelType = new Dictionary<Type, Type>();

        private readonly IDictionary<Type, IList<Delegate>> _presenterExtensionFactories = new Dictionary<Type, IList<Delegate>>();

        public ViewDependencyManager(ViewDependencyManager parentViewDependencyManager)
        {
            _parentViewDependencyManager = parentViewDependencyManager;

            // der oberste Manager kennt die Standard-MessageBox
            if (_parentViewDependencyManager == null)
            {
                AddViewTypeMapping(typeof(DefaultMessageBoxView), typeof(DefaultMessageBoxViewModel));
            }
        }

        public Type DefaultMessageBoxViewModelType
        {
            get { return _parentViewDependencyManager?.DefaultMessageBoxViewModelType ?? typeof(DefaultMessageBoxViewModel); }
        }

        public void AddViewTypeMapping(Type viewType, Type viewModelType)
        {
            _viewTypeByViewModelType[viewModelType] = viewType;
        }

        /// <summary>
        /// Liefert den View-Typ zum ViewModel-Typ; ohne eigene Zuordnung gilt die des nächsten Basistyps.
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

        public IEnumerable<Delegate> GetPresenterExtensionFactoriesByViewModelType(Type viewModelType)
        {
            var factories = _presenterExtensionFactories
                .Where(m => m.Key.IsAssignableFrom(viewModelType))
                .SelectMany(m => m.Value)
                .ToList();

            if (_parentViewDependencyManager != null)
            {
                factories.AddRange(_parentViewDependencyManager.GetPresenterExtensionFactoriesByViewModelType(viewModelType));
            }

            return factories;
        }
    }
}
