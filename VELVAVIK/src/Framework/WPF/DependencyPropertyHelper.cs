using System;
using System.Linq.Expressions;
using System.Windows;
using VELVAVIK.Framework.Expression;

namespace VELVAVIK.Framework.WPF
{
    /// <summary>
    /// <see cref="DependencyProperty"/> helpers.
    /// </summary>
    /// <typeparam name="TClass"></typeparam>
    public static class DependencyPropertyHelper<TClass> where TClass : DependencyObject
    {
        /// <summary>
        /// Registers a <see cref="DependencyProperty"/> for a class. <see cref="DependencyProperty"/>
        /// </summary>
        public static DependencyProperty Register<TProperty>(Expression<Func<TClass, TProperty>> property, TProperty defaultValue)
        {
            // The property name comes from the expression, for example x => x.Title gives "Title",
            // so the CLR wrapper name and the registered name stay the same.
            return DependencyProperty.Register(ExpressionHelper.ExtractPropertyName(property, false), typeof(TProperty), typeof(TClass),
                new FrameworkPropertyMetadata(defaultValue));
        }

        /// <summary>
        /// <see cref="DependencyProperty.Register(string,System.Type,System.Type,PropertyMetadata)"/>
        /// <param name="callback">Action that will be called with the new value and the event args (excluding the old value) when dependency property changes.</param>
        /// </summary>
        public static DependencyProperty Register<TProperty>(Expression<Func<TClass, TProperty>> property, TProperty defaultValue, Func<TClass, Action<TProperty, DependencyPropertyChangedEventArgs>> callback)
        {
            // A callback is built per instance from the changed object. NewValue is cast to
            // TProperty, so a null value for a value type would throw.
            return DependencyProperty.Register(ExpressionHelper.ExtractPropertyName(property, false), typeof(TProperty), typeof(TClass),
                new FrameworkPropertyMetadata(defaultValue, callback == null?(PropertyChangedCallback) null:(s, e) => callback((TClass) s)((TProperty)e.NewValue, e)));
        }

        /// <summary>
        /// <see cref="DependencyProperty.Register(string,System.Type,System.Type,PropertyMetadata)"/>
        /// <param name="callback">Action that will be called with the old value, the new value and the event args when dependency property changes.</param>
        /// </summary>
        public static DependencyProperty Register<TProperty>(Expression<Func<TClass, TProperty>> property, TProperty defaultValue, Func<TClass, Action<TProperty, TProperty, DependencyPropertyChangedEventArgs>> callback)
        {
            // Both values are cast to TProperty. A null callback registers metadata with no change
            // callback.
            return DependencyProperty.Register(ExpressionHelper.ExtractPropertyName(property, false), typeof(TProperty), typeof(TClass),
                new FrameworkPropertyMetadata(defaultValue, callback == null ? (PropertyChangedCallback)null : (s, e) => callback((TClass)s)((TProperty)e.OldValue, (TProperty)e.NewValue, e)));

        }
    }
}
