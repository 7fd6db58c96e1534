/*
 * Helpers for command code: checking a command parameter's type, recording the property names a
 * command observes, hooking PropertyChanged on the object that owns an observed property, and
 * copying shortcut and text settings between IUICommand instances. ObservesPropertyInternal chains
 * the recording and the hooking.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using VELVAVIK.Framework.Expression;

namespace VELVAVIK.Framework.WPF.Command
{
    public static class CommandHelper
    {
        public static bool CheckParameter<T>(object parameter)
        {
            // Null passes for any T. Otherwise, for CheckParameter<int>, 5 returns true while
            // "abc" throws.
            if (parameter == null || parameter is T)
                return true;

            // A WPF internal placeholder object (type name MS.Internal.NamedObject) stands for an
            // unset value and yields false instead of an exception.
            if (parameter.GetType().FullName.Equals("MS.Internal.NamedObject")) // No Value is set
                return false;

            throw new ArgumentException(String.Format("{0} is not of type {1}.", "parameter", typeof(T)));
        }

        private static void AddPropertyToObserve(this HashSet<string> @this, string propertyName)
        {
            // HashSet.Add returns false for a name already present, so observing the same property
            // twice throws.
            if (!@this.Add(propertyName))
                throw new ArgumentException(propertyName + " is already being observed.");
        }

        private static INotifyPropertyChanged HookNotifyPropertyChanged(this INotifyPropertyChanged @this, PropertyChangedEventHandler propertyChangedHandler, MemberExpression expression)
        {
            // Subscribes only when no owner was passed in and the member's target is a constant,
            // as for () => Name written inside an instance member, where the target is that
            // instance. A non-null @this is returned unchanged without subscribing.
            if (expression != null && @this == null)
            {
                var constantExpression = expression.Expression as ConstantExpression;
                if (constantExpression != null)
                {
                    @this = constantExpression.Value as INotifyPropertyChanged;
                    if (@this != null)
                        @this.PropertyChanged += propertyChangedHandler;
                }
            }

            return @this;
        }

        internal static INotifyPropertyChanged ObservesPropertyInternal<TProperty>(this INotifyPropertyChanged @this, HashSet<string> propertiesToObserve, PropertyChangedEventHandler propertyChangedHandler, Expression<Func<TProperty>> propertyExpression)
        {
            // The name is recorded first, so a duplicate throws before any handler is attached.
            AddPropertyToObserve(propertiesToObserve, ExpressionHelper.ExtractPropertyName(propertyExpression, false));
            return HookNotifyPropertyChanged(@this, propertyChangedHandler, propertyExpression.Body as MemberExpression);
        }

        internal static void TransferUICommandProperties(this IUICommand source, IUICommand target)
        {
            // Copies only the key, modifiers, text and tooltip.
            target.Key = source.Key;
            target.Modifiers = source.Modifiers;
            target.Text = source.Text;
            target.ToolTipText = source.ToolTipText;
        }
    }
}
