using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Drive.Controls.Toolkit
{
    #region ItemsControlExtensions
    internal static class ItemsControlExtensions
    {
        /// <summary>
        /// Returns the first parent of an element of a specified type.
        /// </summary>
        /// <typeparam name="T">The type of element to find.</typeparam>
        /// <param name="element">The element to search the parents of.</param>
        /// <returns>The first parent of the element of the specified type.</returns>
        public static T GetParentItemsControl<T>(DependencyObject element) where T : DependencyObject
        {
            // Search starts at the parent, so the element itself is never returned even if it is
            // of type T.
            DependencyObject parent = VisualTreeHelper.GetParent(element);
            while (!(parent is T))
            {
                if (parent == null)
                {
                    break;
                }
                parent = VisualTreeHelper.GetParent(parent);
            }
            // When no ancestor matches the loop ends on null and the cast returns null.
            return (T)parent;
        }

        /// <summary>
        /// Gets a collection of items that are within the item control's specified viewport. 
        /// </summary>
        public static IList<WeakReference> GetItemsInViewPort(ItemsControl list)
        {
            IList<WeakReference> items = new List<WeakReference>();
            // Assumes the list's first visual child is its ScrollViewer; otherwise an empty list
            // is returned.
            ScrollViewer scroller = VisualTreeHelper.GetChild(list, 0) as ScrollViewer;

            // Layout is forced first so container positions and sizes are current.
            list.UpdateLayout();

            if (scroller == null)
                return items;

            int i = 0;
            for (; i < list.Items.Count; i++)
            {
                FrameworkElement container = list.ItemContainerGenerator.ContainerFromIndex(i) as FrameworkElement;
                if (container != null)
                {
                    GeneralTransform transform = null;
                    try
                    {
                        transform = container.TransformToVisual(scroller);
                    }
                    catch (ArgumentException) // when visual is not witihin the scroller, which can happen when the navigation is occuring on first time visit
                    {
                        return items;
                    }

                    Rect bounds = new Rect(transform.Transform(new Point()),
                      transform.Transform(new Point(container.ActualWidth, container.ActualHeight)));

                    // The first container whose bottom edge is below the viewport top is the first
                    // visible item.
                    if (bounds.Bottom > 0)
                    {
                        items.Add(new WeakReference(container));
                        // The index is advanced before break because the for increment is skipped,
                        // so the second loop starts after this item.
                        i++;
                        break;
                    }
                }
            }

            for (; i < list.Items.Count; i++)
            {
                // An item without a generated container ends the visible range.
                FrameworkElement container = list.ItemContainerGenerator.ContainerFromIndex(i) as FrameworkElement;
                if (container == null)
                {
                    break;
                }
                GeneralTransform transform = null;
                try
                {
                    transform = container.TransformToVisual(scroller);
                }
                catch (ArgumentException) // when visual is not witihin the scroller, which can happen when the navigation is occuring on first time visit
                {
                    return items;
                }

                Rect bounds = new Rect(transform.Transform(new Point()),
                  transform.Transform(new Point(container.ActualWidth, container.ActualHeight)));

                // Items are added until one starts at or below the viewport bottom, which ends the
                // visible range.
                if (bounds.Top >= scroller.ActualHeight)
                {
                    break;
                }

                // WeakReferences keep the returned list from holding containers alive after
                // recycling.
                items.Add(new WeakReference(container));
            }

            return items;
        }
    }
    #endregion

    #region MathHelpers
    internal static class MathHelpers
    {
        /// <summary>
        /// Returns degrees in the range 0 to below 360; for example deltaX 0 and deltaY -1 gives
        /// Atan2 of -π/2, wrapped to 3π/2, which is 270.
        /// </summary>
        public static double GetAngle(double deltaX, double deltaY)
        {
            double angle = Math.Atan2(deltaY, deltaX);
            if (angle < 0)
            {
                angle = 2 * Math.PI + angle;
            }
            return angle * 360 / (2.0 * Math.PI);
        }

        public static double GetDistance(Point p0, Point p1)
        {
            double deltaX = p0.X - p1.X;
            double deltaY = p0.Y - p1.Y;

            return Math.Sqrt(deltaX * deltaX + deltaY * deltaY);
        }

        public static System.Windows.Point ToPoint(this Microsoft.Xna.Framework.Vector2 v)
        {
            // Converts the XNA float vector to a Silverlight Point, widening each component to
            // double.
            return new System.Windows.Point((double)v.X, (double)v.Y);
        }
    }
    #endregion
}
