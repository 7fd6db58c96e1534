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
    /// Hilfsmethoden für den visuellen und logischen Baum.
    /// </summary>
    public static class ViewHelper
    {
        /// <summary>
        /// Liefert das Elternelement im visuellen Baum (bzw. im logischen Baum, wo es keines gibt).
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
        /// Liefert den nächsten Vorfahren vom Typ T (T darf ein Interface sein), ohne das Element selbst.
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
        /// Liefert den äußersten Vorfahren vom Typ T, das Element selbst eingeschlossen.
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
        /// Liefert das erste Element in der Tab-Reihenfolge innerhalb des Elements.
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
        /// Prüft, ob ancestor ein Vorfahre des Elements ist. Mit includeSelf zählt auch das Element selbst.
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
        /// Sucht in Breitensuche im visuellen Baum das erste Kind vom Typ T, das die Bedingung erfüllt.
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
        /// Liefert alle Elemente vom Typ T im visuellen Baum unterhalb des Elements.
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
        /// Liefert das Element und die Kette seiner TemplatedParents.
        /// </summary>
        public static IEnumerable<DependencyObject> GetTemplatedParentControls(DependencyObject element)
        {
            for (var current = element; current != null; current = (current as FrameworkElement)?.TemplatedParent ?? (current as FrameworkContentElement)?.TemplatedParent)
            {
                yield return current;
            }
        }

        /// <summary>
        /// Liefert die Binding-Ausdrücke aller lokal gesetzten Eigenschaften des Elements.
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
