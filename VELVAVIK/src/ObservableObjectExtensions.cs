using System;
using System.Linq.Expressions;
using VELVAVIK.Framework.WPF;

namespace VELVAVIK {
    /// <summary>
    /// Callers name the property with a lambda such as x =&gt; x.Name, so the compiler checks the
    /// name. The notice itself is raised by RaisePropertyChangedIntern.
    /// </summary>
    public static class ObservableObjectExtensions {
        /// <summary>
        /// Notifies that single property was loaded
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <param name="propertyExpression"></param>
        public static void RaisePropertyChanged<TEntity, T>(this TEntity obj, Expression<Func<TEntity, T>> propertyExpression) where TEntity : ObservableObject
            => obj.RaisePropertyChangedIntern(propertyExpression);
    }
}
