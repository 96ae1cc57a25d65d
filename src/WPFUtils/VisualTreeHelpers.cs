/*
 * Searches the WPF visual tree upward for an ancestor of a given type, optionally matching a
 * predicate or name, and downward for the first matching descendant.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace FTM.Shared.Controls.WPFUtils
{
    public static class VisualTreeHelpers
    {
        public static T FindVisualParent<T>(DependencyObject child, Predicate<T> pred = null) where T : DependencyObject
        {
            // The starting element is never tested; the climb begins at its parent and returns
            // default once past the root.
            var parentObject = VisualTreeHelper.GetParent(child);
            if (parentObject == null)
                return default;

            // An ancestor of the right type that fails the predicate is skipped; a null predicate
            // takes the first one.
            if (parentObject is T t)
                if (pred?.Invoke(t) ?? true)
                    return t;

            return FindVisualParent(parentObject, pred);
        }

        public static T FindVisualParent<T>(DependencyObject child, string name) where T : FrameworkElement
        {
            return FindVisualParent<T>(child, e => e.Name == name);
        }

        /// <summary>
        /// Searches the visual subtree below the element depth-first, in child order, and returns
        /// the first element that passes match, or null.
        /// </summary>
        public static UIElement FirstChild(this DependencyObject parent, Func<UIElement, bool> match)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is UIElement element && match(element))
                    return element;
                // Descends even into children that are not UIElements or did not match, before
                // moving on to the next sibling.
                var found = child.FirstChild(match);
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
