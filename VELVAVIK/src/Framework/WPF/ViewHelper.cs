using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace VELVAVIK.Framework.WPF
{
    /// <summary>
    /// Helpers for the visual and logical tree.
    /// </summary>
    public static class ViewHelper
    {
        /// <summary>
        /// Returns the parent in the visual tree, or in the logical tree where there is none.
        /// </summary>
        private static DependencyObject GetParent(DependencyObject element)
        {
            if (element is Visual || element is Visual3D)
            {
                var visualParent = VisualTreeHelper.GetParent(element);
                if (visualParent != null)
                    return visualParent;
            }

            var logicalParent = LogicalTreeHelper.GetParent(element);
            if (logicalParent != null)
                return logicalParent;

            return (element as FrameworkElement)?.TemplatedParent ?? (element as FrameworkContentElement)?.TemplatedParent;
        }

        /// <summary>
        /// Returns the nearest ancestor of type T (T may be an interface), not the element itself.
        /// </summary>
        public static T GetParentElement<T>(this DependencyObject element) where T : class
        {
            for (var parent = GetParent(element); parent != null; parent = GetParent(parent))
            {
                if (parent is T)
                    return (T)(object)parent;
            }
            return null;
        }

        /// <summary>
        /// Returns the outermost ancestor of type T, the element itself included.
        /// </summary>
        public static T GetTopLevelParent<T>(this DependencyObject element) where T : class
        {
            T result = element as T;
            for (var parent = GetParent(element); parent != null; parent = GetParent(parent))
            {
                if (parent is T)
                    result = (T)(object)parent;
            }
            return result;
        }

        /// <summary>
        /// Returns the first element in tab order within the element.
        /// </summary>
        public static DependencyObject GetFirstTabControl(this FrameworkElement element)
        {
            int count = VisualTreeHelper.GetChildrenCount(element);
            var children = Enumerable.Range(0, count)
                .Select(i => VisualTreeHelper.GetChild(element, i))
                .OfType<FrameworkElement>()
                .Where(c => c.IsVisible && c.IsEnabled && KeyboardNavigation.GetTabNavigation(c) != KeyboardNavigationMode.None)
                .OrderBy(c => KeyboardNavigation.GetTabIndex(c));

            foreach (var child in children)
            {
                if (child.Focusable && KeyboardNavigation.GetIsTabStop(child))
                    return child;

                var firstTabControl = child.GetFirstTabControl();
                if (firstTabControl != null)
                    return firstTabControl;
            }
            return null;
        }

        /// <summary>
        /// Tells whether ancestor is an ancestor of the element. With includeSelf the element itself counts
        /// too.
        /// </summary>
        public static bool IsAncestor(this DependencyObject element, DependencyObject ancestor, bool includeSelf = true)
        {
            if (element == null || ancestor == null)
                return false;

            if (element == ancestor)
                return includeSelf;

            for (var parent = GetParent(element); parent != null; parent = GetParent(parent))
            {
                if (parent == ancestor)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Searches the visual tree breadth-first for the first child of type T that meets the condition.
        /// </summary>
        public static T FindChildControlElementInVisualTreeHierachySearch<T>(this DependencyObject element, Func<T, bool> condition = null) where T : class
        {
            var queue = new Queue<DependencyObject>();
            queue.Enqueue(element);
            while (queue.Count > 0)
            {
                var current = queue.Dequeue();
                int count = current is Visual || current is Visual3D ? VisualTreeHelper.GetChildrenCount(current) : 0;
                for (int i = 0; i < count; i++)
                {
                    var child = VisualTreeHelper.GetChild(current, i);
                    if (child is T && (condition == null || condition((T)(object)child)))
                        return (T)(object)child;
                    queue.Enqueue(child);
                }
            }
            return null;
        }

        /// <summary>
        /// Returns all elements of type T in the visual tree below the element.
        /// </summary>
        public static IEnumerable<T> GetControlsInVisualTree<T>(this DependencyObject element) where T : DependencyObject
        {
            int count = element is Visual || element is Visual3D ? VisualTreeHelper.GetChildrenCount(element) : 0;
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(element, i);
                if (child is T)
                    yield return (T)child;
                foreach (var descendant in GetControlsInVisualTree<T>(child))
                    yield return descendant;
            }
        }

        /// <summary>
        /// Returns the element and the chain of its TemplatedParents.
        /// </summary>
        public static IEnumerable<DependencyObject> GetTemplatedParentControls(DependencyObject element)
        {
            for (var current = element; current != null; current = (current as FrameworkElement)?.TemplatedParent ?? (current as FrameworkContentElement)?.TemplatedParent)
            {
                yield return current;
            }
        }

        /// <summary>
        /// Returns the binding expressions of all locally set properties of the element.
        /// </summary>
        public static IEnumerable<BindingExpressionBase> GetBindingExpressions(DependencyObject element)
        {
            var enumerator = element.GetLocalValueEnumerator();
            while (enumerator.MoveNext())
            {
                var bindingExpression = BindingOperations.GetBindingExpressionBase(element, enumerator.Current.Property);
                if (bindingExpression != null)
                    yield return bindingExpression;
            }
        }
    }
}
