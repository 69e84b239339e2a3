/*
 * Extension helpers for FrameworkElement. They get or create a rectangle clip, the clip's
 * transform and a CompositeTransform render transform, so callers can set or animate these without
 * checking what already exists. Other helpers turn one-time element events into awaitable tasks.
 * Visual-tree searches walk down depth-first for a child of a given type and optional name, or
 * walk up through parents.
 */
using System;
using System.Windows;
using System.Windows.Media;
namespace Raldavan.Common.UI
{
    public static class FrameworkElementExtensions
    {
        public static void CreateClip(this FrameworkElement element, Rect clipRect)
        {
            // A clip of any other geometry type is replaced, not reused.
            var geometry = element.Clip as RectangleGeometry;
            if (geometry == null)
            {
                geometry = new RectangleGeometry { Rect = clipRect };
                element.Clip = geometry;
            }
            else
            {
                // Reusing the geometry keeps any transform already set on it by
                // GetOrCreateClipTransform.
                geometry.Rect = clipRect;
            }
        }

        public static CompositeTransform GetOrCreateClipTransform(this FrameworkElement element)
        {
            var geometry = element.Clip as RectangleGeometry;
            if (geometry == null)
            {
                // A newly created clip has an empty Rect until CreateClip sets one.
                geometry = new RectangleGeometry();
                element.Clip = geometry;
            }

            // A transform of another kind on the geometry is replaced by a new CompositeTransform.
            var transform = geometry.Transform as CompositeTransform;
            if (transform == null)
            {
                transform = new CompositeTransform();
                geometry.Transform = transform;
            }

            return transform;
        }

        /// <summary>
        /// The element's RenderTransform as a CompositeTransform; one is created and set when the
        /// element has none or another kind.
        /// </summary>
        public static CompositeTransform GetOrCreateCompositeTransform(this FrameworkElement element)
        {
            var transform = element.RenderTransform as CompositeTransform;
            if (transform == null)
            {
                transform = new CompositeTransform();
                element.RenderTransform = transform;
            }
            return transform;
        }

        public async static System.Threading.Tasks.Task WaitForLayoutUpdatedAsync(this FrameworkElement fe)
        {
        }

        public static System.Threading.Tasks.Task WaitForSizeChangedAsync(this FrameworkElement fe)
        {
            var tcs = new System.Threading.Tasks.TaskCompletionSource<bool>();
            SizeChangedEventHandler handler = null;

            // The handler is declared null first so the lambda can refer to itself and
            // unsubscribe.
            handler = (s, e) =>
            {
                // Unsubscribing before completing means only the first SizeChanged completes the
                // task, since SetResult can run only once; if the size never changes, the task
                // never completes.
                fe.SizeChanged -= handler;
                tcs.SetResult(true);
            };

            fe.SizeChanged += handler;
            return tcs.Task;
        }

        public async static System.Threading.Tasks.Task WaitForloadedAsync(this FrameworkElement fe)
        {
            // Completes on the next Loaded event raised after this call.
            await EventAsync.FromRoutedEvent(a => fe.Loaded += a, a => fe.Loaded -= a);
        }


        public static T FindControlByType<T>(DependencyObject container) where T : DependencyObject
        {
            return FindControlByType<T>(container, null);
        }

        public static T FindControlByType<T>(DependencyObject container, string name) where T : DependencyObject
        {
            // Stays null (default) when nothing in the subtree matches.
            T result = default(T);
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(container); i++)
            {
                if (VisualTreeHelper.GetChild(container, i) is T)
                {
                    // When name is null, Equals returns false and the name == null test accepts
                    // any element of type T.
                    if (VisualTreeHelper.GetChild(container, i).GetValue(FrameworkElement.NameProperty).Equals(name) || name == null)
                    {
                        result = (T)VisualTreeHelper.GetChild(container, i);
                        break;
                    }
                }
                // The search descends into every child that has children, including a T whose name
                // did not match, so the first match in depth-first child order wins.
                if (VisualTreeHelper.GetChildrenCount(VisualTreeHelper.GetChild(container, i)) > 0)
                {
                    result = FindControlByType<T>(VisualTreeHelper.GetChild(container, i), name);
                    if (result != null)
                        break;
                }
            }
            return result;
        }

        private static T FindParent<T>(DependencyObject control, string name) where T : DependencyObject
        {
            T result = default(T);
            var parent = VisualTreeHelper.GetParent(control);
            if (parent == null)
                return default(T);
            // Each ancestor of type T is tested against name; a mismatch, or a non-T parent,
            // continues the search one level up until the root returns null.
            if (VisualTreeHelper.GetParent(control) is T)
            {
                if (VisualTreeHelper.GetParent(control).GetValue(FrameworkElement.NameProperty).Equals(name) || name == null)
                {
                    result = (T)VisualTreeHelper.GetParent(control);
                }
                else
                {
                    result = FindParent<T>(parent, name);
                }
            }
            else
            {
                result = FindParent<T>(parent, name);
            }
            
            return result;
        }

    }
}
