/*
 * Attached property for a ListBox that asks for more data as the user scrolls near the bottom.
 * Setting the value hooks the list's Loaded event. On load, the first ScrollViewer in the list's
 * visual tree is found and its VerticalOffset is observed. When the distance still left to scroll
 * reaches the property value, the next page of the MainViewModel's SubscriptionsWithPaging is
 * requested.
 */
namespace Valraria.Common
{
    using System;
    using System.Reactive.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    using velneNex.Umbrella;
    using velneNex.Umbrella.Extensions;
    using velneNex.Umbrella.Logging;
    using velneNex.Umbrella.Views;
    using velneNex.Umbrella.Views.Extensions;

    using Valraria.ViewModel;

    public class AutoLoadMoreBehavior
    {
        private static readonly ILog _log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The value is compared with the scroll distance left below the viewport, in the
        /// ScrollViewer's own units.
        /// </summary>
        public static readonly DependencyProperty RemainingItemsProperty =
            DependencyProperty.RegisterAttached(
            "RemainingItems", typeof(int), typeof(AutoLoadMoreBehavior),
                new PropertyMetadata(OnRemainingItemsChanged));

        public static int GetRemainingItems(ListBox obj)
        {
            return (int)obj.GetValue(RemainingItemsProperty);
        }

        public static void SetRemainingItems(ListBox obj, int value)
        {
            obj.SetValue(RemainingItemsProperty, value);
        }

        /// <summary>
        /// Setting the value on a ListBox attaches box_Loaded; any other target is ignored.
        /// </summary>
        private static void OnRemainingItemsChanged(
            DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var box = sender as ListBox;

            if (box != null)
            {
                box.Loaded += box_Loaded;
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("velnenex.Usage", "NV0006:DisposeRxSubscriptions", Justification = "Legacy code")]
        private static void box_Loaded(object sender, RoutedEventArgs e)
        {
            var box = sender as ListBox;

            // Depends on template structure.
            object content = box.FindName("ScrollViewer");
            // Searches the list's template depth-first for the first element whose type is exactly
            // ScrollViewer.
            ScrollViewer sv = (ScrollViewer)FindElementRecursive(box, typeof(ScrollViewer));

            if (sv != null)
            {
                IObservable<DependencyPropertyChanged<double>> verticalOffset =
                    DependencyPropertyObserver<ScrollViewer, double>.Observe(sv, "VerticalOffset");
                // Fires on each offset change where ExtentHeight − ViewportHeight − offset ≤
                // RemainingItems. With extent 2000, viewport 800 and a threshold of 100, offset
                // 1150 leaves 50 and fires, while offset 1000 leaves 200 and does not. TakeUntil
                // ends the subscription when the list unloads, and a later Loaded subscribes
                // again.
                verticalOffset.Where(offset => sv.ExtentHeight - sv.ViewportHeight - offset.NewValue <= GetRemainingItems(box))
                              .SelectUnit()
                              .TakeUntil(box.ObserveUnloaded())
                              .Subscribe(
                                  _ =>
                                  {
                                      if (_log.IsDebugEnabled)
                                      {
                                          _log.DebugFormat("Reached end");
                                      }

                                      // The ScrollViewer's DataContext must be a MainViewModel, or
                                      // the cast throws inside the handler. GetNextPage ignores
                                      // calls while a fetch is pending, so repeated firing near
                                      // the end still requests one page at a time.
                                      var datasource = (MainViewModel)sv.DataContext;
                                      AsyncPagingCollectionView<Model.DataContracts.Videos> subscriptions = datasource.SubscriptionsWithPaging;
                                      if (subscriptions != null)
                                      {
                                          subscriptions.GetNextPage();
                                      }
                                  },
                                  ex => _log.DebugFormat("exception loading new value my feed ", ex.Message));
            }
        }

        /// <summary>
        /// Depth-first search that matches the exact runtime type only, so subclasses are skipped;
        /// returns null when no descendant matches.
        /// </summary>
        private static UIElement FindElementRecursive(FrameworkElement parent, Type targetType)
        {
            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            UIElement foundElement = null;

            if (childrenCount > 0)
            {
                for (int i = 0; i < childrenCount; i++)
                {
                    object testChild = VisualTreeHelper.GetChild(parent, i);
                    if (testChild.GetType() == targetType)
                    {
                        return testChild as UIElement;
                    }

                    foundElement = FindElementRecursive(VisualTreeHelper.GetChild(parent, i) as FrameworkElement, targetType);
                    if (foundElement != null)
                    {
                        return foundElement;
                    }
                }
            }

            return foundElement;
        }
    }
}
