/*
 * Lets a ListBox request the next page of data as the user scrolls near the bottom. Setting the
 * attached value on a ListBox hooks its Loaded event. On load, the first ScrollViewer in the box's
 * visual tree is found, and its VerticalOffset is watched until the box unloads. Whenever the
 * distance left to scroll falls to or below the attached value, GetNextPage is called on the
 * paging view held in the ScrollViewer's DataContext.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Logging;
using velneNex.Umbrella.Views.Extensions;
using velneNex.Umbrella.Presentation.Light.Extensions.AVVM.Paging;

namespace velneNex.Umbrella.Views.Controls
{
    public class AutoLoadMoreBehavior
    {
        private static readonly ILog _log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public static int GetRemainingItems(ListBox obj)
        {
            return (int)obj.GetValue(RemainingItemsProperty);
        }
        public static void SetRemainingItems(ListBox obj, int value)
        {
            obj.SetValue(RemainingItemsProperty, value);
        }

        /// <summary>
        /// Registered with a change callback, so setting the value on a ListBox is what arms the
        /// behaviour. The number is compared with the remaining scroll distance in the
        /// ScrollViewer's own units.
        /// </summary>
        public static readonly DependencyProperty RemainingItemsProperty =
            DependencyProperty.RegisterAttached("RemainingItems", typeof(int), typeof(AutoLoadMoreBehavior), new PropertyMetadata(OnRemainingItemsChanged));

        private static void OnRemainingItemsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var box = sender as ListBox;
            if (box != null)
            {
                // Each change of the value adds another Loaded handler. The work waits for Loaded
                // because the templated ScrollViewer is in the visual tree by then.
                box.Loaded += box_Loaded;
            }
        }

        private static void box_Loaded(object sender, RoutedEventArgs e)
        {
            var box = sender as ListBox;
            box.FindName("ScrollViewer");
            var sv = FindElementRecursive(box, typeof(ScrollViewer)) as ScrollViewer;

            if (sv != null)
            {
                // Example: with ExtentHeight 1000, ViewportHeight 400 and a value of 20, an offset
                // of 590 leaves 10 to scroll, and 10 <= 20, so a page is requested.
                var sub = DependencyPropertyObserver<ScrollViewer, double>
                    .Observe(sv, "VerticalOffset")
                    .Where(offset => sv.ExtentHeight - sv.ViewportHeight - offset.NewValue <= GetRemainingItems(box))
                    .SelectUnit()
                    .TakeUntil(box.ObserveUnloaded(FrameworkElementExtensions.UiEventSubscriptionsOptions.Default))
                    .Subscribe(_ =>
                    {
                        if (_log.IsDebugEnabled)
                        {
                            _log.DebugFormat("Reached end");
                        }
                        // The paging view is reached through the ScrollViewer's DataContext. That
                        // DataContext must be a DataContextValue whose Data is an
                        // IAsyncPagingCollectionView; otherwise nothing happens.
                        var contextValue = sv.DataContext as DataContextValue;
                        var acpcv = contextValue != null ? contextValue.Data as IAsyncPagingCollectionView : null;
                        if (acpcv != null)
                        {
                            acpcv.GetNextPage();
                        }
                    });
            }

        }

        private static UIElement FindElementRecursive(FrameworkElement parent, Type targetType)
        {
            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            UIElement result = null;
            // first try to find a direct child:
            if (childrenCount > 0)
            {
                for (int i = 0; i < childrenCount; i++)
                {
                    object el = VisualTreeHelper.GetChild(parent, i);
                    // Depth-first search. Each child is tested for exactly targetType, so
                    // subclasses don't match, before its own subtree is searched. The first hit is
                    // returned, or null if there is none.
                    if (el.GetType() == targetType)
                    {
                        return el as UIElement;
                    }

                    result = FindElementRecursive(VisualTreeHelper.GetChild(parent, i) as FrameworkElement, targetType);
                    if (result != null)
                    {
                        return result;
                    }
                }
            }

           
            return result;
        }
    }
}
