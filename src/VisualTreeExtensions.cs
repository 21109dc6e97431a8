using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace ThermoFisher.UXLibrary.Common
{
    internal static class VisualTreeExtensions
    {
        /// <summary>
        /// The visual ancestors of type T, nearest first. Nothing for null or a non-Visual.
        /// </summary>
        public static IEnumerable<T> VisualAncestors<T>(this DependencyObject element)
        {
            var current = element as Visual;

            while (current != null)
            {
                current = VisualTreeHelper.GetParent(current) as Visual;

                if (current is T ancestor)
                {
                    yield return ancestor;
                }
            }
        }

        /// <summary>
        /// The visual descendants of type T, depth first. Nothing for null or a non-Visual.
        /// </summary>
        public static IEnumerable<T> VisualDescendants<T>(this DependencyObject element)
        {
            var visual = element as Visual;

            if (visual == null)
            {
                yield break;
            }

            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(visual); i++)
            {
                var child = VisualTreeHelper.GetChild(visual, i);

                if (child is T descendant)
                {
                    yield return descendant;
                }

                foreach (var nested in child.VisualDescendants<T>())
                {
                    yield return nested;
                }
            }
        }
    }
}
