/*
 * Base for objects that raise PropertyChanged. RaisePropertyChanged takes the calling member's
 * name by default. RaisePropertyChangedIntern instead derives the name from a property lambda
 * through ExpressionHelper and passes it on.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using VELVAVIK.Framework.Expression;

namespace VELVAVIK.Framework.WPF
{
    /// <summary>
    /// Base class for objects that report changes of their properties.
    /// </summary>
    public abstract class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called from a setter with no argument, the compiler supplies that property's name; an
        /// explicit null or empty name conventionally means all properties changed.
        /// </summary>
        public void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        internal void RaisePropertyChangedIntern<TEntity, T>(Expression<Func<TEntity, T>> propertyExpression)
        {
            RaisePropertyChanged(ExpressionHelper.ExtractPropertyName(propertyExpression, false));
        }
    }
}
