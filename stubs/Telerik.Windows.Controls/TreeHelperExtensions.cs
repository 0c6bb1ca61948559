// Stand-in for Telerik UI for WPF (commercial, not served): the ChildrenOfType and ParentOfType tree extensions.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Telerik.Windows.Controls
{
    /// <summary>Finds descendants and ancestors of a given type in the visual tree.</summary>
    public static class TreeHelperExtensions
    {
        /// <summary>Every visual descendant of <paramref name="element"/> that is a <typeparamref name="T"/>, nearest first.</summary>
        public static IEnumerable<T> ChildrenOfType<T>(this DependencyObject element)
            where T : DependencyObject
        {
            var pending = new Queue<DependencyObject>();
            Enqueue(pending, element);
            while (pending.Count > 0)
            {
                var child = pending.Dequeue();
                if (child is T match)
                {
                    yield return match;
                }

                Enqueue(pending, child);
            }
        }

        /// <summary>The nearest ancestor of <paramref name="element"/> that is a <typeparamref name="T"/>, or null.</summary>
        public static T ParentOfType<T>(this DependencyObject element)
            where T : DependencyObject
        {
            for (var parent = GetParent(element); parent != null; parent = GetParent(parent))
            {
                if (parent is T match)
                {
                    return match;
                }
            }

            return null;
        }

        private static void Enqueue(Queue<DependencyObject> pending, DependencyObject parent)
        {
            if (!IsVisual(parent))
            {
                return;
            }

            (parent as FrameworkElement)?.ApplyTemplate();
            var count = VisualTreeHelper.GetChildrenCount(parent);
            for (var i = 0; i < count; i++)
            {
                pending.Enqueue(VisualTreeHelper.GetChild(parent, i));
            }
        }

        private static DependencyObject GetParent(DependencyObject element)
        {
            if (element == null)
            {
                return null;
            }

            // Visual parent first; the logical parent links a popup's content or a content element to its owner.
            var parent = IsVisual(element) ? VisualTreeHelper.GetParent(element) : null;
            return parent ?? LogicalTreeHelper.GetParent(element);
        }

        private static bool IsVisual(DependencyObject element)
        {
            return element is Visual || element is Visual3D;
        }
    }
}
