/*
 * Extension methods that climb the visual tree from an element toward its root, one parent at a
 * time.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Microsoft.Unsupported {
    internal static class TreeHelpers {
		public static IEnumerable<FrameworkElement> GetVisualAncestors(this FrameworkElement node) {
			var parent = node.GetVisualParent();
			while (parent != null) {
				yield return parent;
				parent = parent.GetVisualParent();
			}
		}

		public static FrameworkElement GetVisualParent(this FrameworkElement node) {
			// The as cast returns null both at the root and when the parent is a visual that is
			// not a FrameworkElement, so the ancestor walk stops at either one.
			return VisualTreeHelper.GetParent(node) as FrameworkElement;
		}
    }
}
