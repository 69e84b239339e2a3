// Stand-in for the phone's Windows.UI.Xaml.Media.VisualTreeHelper (Windows Runtime XAML). With no layout,
// an element's box is its Margin offset and Width x Height (an unset size takes its parent's box);
// hidden and non-hit-test elements are skipped with their children.
using System.Collections.Generic;
using Windows.Foundation;

namespace Windows.UI.Xaml.Media
{
    public static class VisualTreeHelper
    {
        public static IEnumerable<UIElement> FindElementsInHostCoordinates(Point intersectingPoint, UIElement subtree)
        {
            List<UIElement> found = new List<UIElement>();
            if (subtree != null) Collect(subtree, intersectingPoint, new Rect(0, 0, double.PositiveInfinity, double.PositiveInfinity), found);
            found.Reverse();
            return found;
        }

        private static void Collect(UIElement element, Point point, Rect parentBox, List<UIElement> found)
        {
            if (element.Visibility != Visibility.Visible || !element.IsHitTestVisible) return;
            Rect box = parentBox;
            FrameworkElement framework = element as FrameworkElement;
            if (framework != null)
            {
                double x = parentBox.X + framework.Margin.Left;
                double y = parentBox.Y + framework.Margin.Top;
                double width = double.IsNaN(framework.Width) ? parentBox.Width : framework.Width;
                double height = double.IsNaN(framework.Height) ? parentBox.Height : framework.Height;
                box = new Rect(x, y, width, height);
            }
            if (point.X < box.X || point.Y < box.Y || point.X > box.X + box.Width || point.Y > box.Y + box.Height) return;
            found.Add(element);
            foreach (UIElement child in element.VisualChildren)
            {
                Collect(child, point, box, found);
            }
        }
    }
}
