/*
 * Keeps a ListPicker visible inside its nearest ScrollViewer whenever the picker changes size, for
 * example when it expands. The size handler is attached on Loaded and removed on Unloaded, so it
 * only runs while the picker is in the visual tree. On each resize it walks up the visual tree to
 * the first ScrollViewer and scrolls just far enough to show the picker's bottom edge.
 */
using Microsoft.Phone.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace StandbySettings.Util
{
    static class ListPickerFixer
    {
        /// <summary>
        /// Extra space scrolled past the picker's bottom so it does not sit flush against the
        /// viewport edge.
        /// </summary>
        private const double EXTRA_BOTTOM_MARGIN = 12;

        public static void RectifyListPickerScrollViewerBehavior(ListPicker picker)
        {
            picker.Loaded += (o1, e1) =>
                {
                    (o1 as ListPicker).SizeChanged += picker_SizeChanged;
                };

            picker.Unloaded += (o2, e2) =>
            {
                (o2 as ListPicker).SizeChanged -= picker_SizeChanged;
            };
        }

        private static void picker_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (sender != null)
                EnsureVisibleInScrollViewer(sender as ListPicker);
        }

        private static DependencyObject FindParentOf(DependencyObject element, Type type)
        {
            // The element itself counts as a match. The search returns null once the root is
            // passed without finding one.
            if (type.IsInstanceOfType(element))
            {
                return element;
            }

            DependencyObject parent = VisualTreeHelper.GetParent(element);
            if (parent != null)
                return FindParentOf(parent, type);
            return null;
        }

        private static void EnsureVisibleInScrollViewer(FrameworkElement element)
        {
            ScrollViewer scrollViewer = FindParentOf(element, typeof(ScrollViewer)) as ScrollViewer;

            if (scrollViewer == null)
            {
                return;
            }

            // Forces layout first so the extent, viewport and element position reflect the new
            // size.
            scrollViewer.UpdateLayout();

            double maxVerticalOffset = scrollViewer.ExtentHeight - scrollViewer.ViewportHeight;
            double elementY = element.TransformToVisual(scrollViewer).Transform(new Point(0, 0)).Y;

            if (elementY + element.ActualHeight > scrollViewer.ViewportHeight)
            {
                // Scrolls by the overflow plus the margin: offset 100, viewport 800, element at y
                // 700 with height 200 gives 100+200-(800-700)+12 = 212, then this is clamped to
                // the scrollable range.
                double desiredVerticalOffset = scrollViewer.VerticalOffset + element.ActualHeight - (scrollViewer.ViewportHeight - elementY) + EXTRA_BOTTOM_MARGIN;

                if (desiredVerticalOffset > maxVerticalOffset)
                {
                    desiredVerticalOffset = maxVerticalOffset;
                }
                else if (desiredVerticalOffset < 0)
                {
                    desiredVerticalOffset = 0;
                }

                scrollViewer.ScrollToVerticalOffset(desiredVerticalOffset);
            }
        }
    }
}
