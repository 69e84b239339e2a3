/*
 * Extension helpers that climb the visual tree from an element toward the root, one parent at a
 * time.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace TiltEffect
{
    internal static class TreeHelpers
    {
        public static IEnumerable<FrameworkElement> GetVisualAncestors(this FrameworkElement node)
        {
            FrameworkElement parent = GetVisualParent(node);
            // The walk is lazy, skips the starting node, and ends at the root or at the first
            // parent that is not a FrameworkElement, because the cast then gives null.
            while (parent != null)
            {
                yield return parent;
                parent = GetVisualParent(parent);
            }
        }

        public static FrameworkElement GetVisualParent(this FrameworkElement node)
        {
            return VisualTreeHelper.GetParent(node) as FrameworkElement;
        }
    }
}
