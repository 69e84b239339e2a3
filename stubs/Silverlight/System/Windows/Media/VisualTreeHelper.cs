// Stands in for the phone's System.Windows.Media.VisualTreeHelper (Silverlight): walks the element tree.
using System.Collections.Generic;

namespace System.Windows.Media
{
    public static class VisualTreeHelper
    {
        public static IEnumerable<System.Windows.Controls.Primitives.Popup> GetOpenPopups()
        {
            return System.Windows.Controls.Primitives.Popup.OpenPopups;
        }

        public static int GetChildrenCount(DependencyObject reference)
        {
            UIElement element = reference as UIElement;
            if (element == null) return 0;
            int count = 0;
            foreach (UIElement child in element.TreeChildren) count++;
            return count;
        }

        public static DependencyObject GetChild(DependencyObject reference, int childIndex)
        {
            UIElement element = reference as UIElement;
            if (element != null)
            {
                int i = 0;
                foreach (UIElement child in element.TreeChildren)
                {
                    if (i++ == childIndex) return child;
                }
            }
            throw new System.ArgumentOutOfRangeException("childIndex");
        }

        public static DependencyObject GetParent(DependencyObject reference)
        {
            UIElement element = reference as UIElement;
            return element != null ? element.TreeParent : null;
        }

        /// <summary>Nothing is laid out, so every element stands at the origin: all visible elements under the root.</summary>
        public static IEnumerable<UIElement> FindElementsInHostCoordinates(Point intersectingPoint, UIElement subtree)
        {
            List<UIElement> found = new List<UIElement>();
            Collect(subtree, found);
            found.Reverse();
            return found;
        }

        public static IEnumerable<UIElement> FindElementsInHostCoordinates(Rect intersectingRect, UIElement subtree)
        {
            return FindElementsInHostCoordinates(new Point(intersectingRect.X, intersectingRect.Y), subtree);
        }

        private static void Collect(UIElement element, List<UIElement> found)
        {
            if (element == null || element.Visibility != Visibility.Visible) return;
            found.Add(element);
            foreach (UIElement child in element.TreeChildren) Collect(child, found);
        }
    }
}
