/*
 * Extends ListBox so that, once loaded, it finds the first ScrollViewer in its visual tree and
 * listens to that viewer's "ScrollStates" visual state group. It raises OnScrollEvent with true
 * when scrolling stops and false when it starts. The found viewer is exposed through the
 * ScrollViewer property, which stays null until Loaded has run. When MultipleTemplates is set,
 * each item container takes its ContentTemplate from application resources.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;

namespace dorledex
{
    public class ListBoxExt : ListBox
    {
        public ListBoxExt()
        {
            // Using ListBox as the style key makes this subclass use the standard ListBox
            // template.
            this.DefaultStyleKey = typeof(ListBox);
            // Hooking waits for Loaded because the templated tree, and with it the ScrollViewer,
            // does not exist yet at construction.
            this.Loaded += controlLoaded;
        }

        public delegate void ScrollingEventHandler(bool stopped);

        public bool luaSelected = false;

        public event ScrollingEventHandler OnScrollEvent;

        public bool MultipleTemplates = false;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }

        private void ScrollingState(object sender, VisualStateChangedEventArgs args)
        {
            // Only these two state names raise the event; any other state change is ignored.
            if (args.NewState.Name == "NotScrolling" && OnScrollEvent != null)
            {
                OnScrollEvent(true);
            }
            else if (args.NewState.Name == "Scrolling" && OnScrollEvent != null)
            {
                OnScrollEvent(false);
            }
        }
        // the scrollviewer control
        private ScrollViewer _scrollHost = null;

        private void controlLoaded(object sender, RoutedEventArgs e)
        {

            this._scrollHost = FindVisualChildOfType<ScrollViewer>(this);

            // listbox without scrollviewer
            if (this._scrollHost == null)
                return;

            // The state groups are looked up on the root element of the ScrollViewer's template,
            // its first child, not on the ScrollViewer itself.
            FrameworkElement controlRoot = VisualTreeHelper.GetChild(this._scrollHost, 0) as FrameworkElement;
            if (controlRoot != null)
            {
                VisualStateGroup scrollStates = FindVisualState(controlRoot, "ScrollStates");
                if (scrollStates != null)
                {
                    scrollStates.CurrentStateChanging += ScrollingState;
                }
            }
        }

        // Property so internal scroll viewer can be accessed.
        public ScrollViewer ScrollViewer
        {
            get
            {
                return this._scrollHost;
            }
        }

        // helper method to return the named VisualStateGroup
        private VisualStateGroup FindVisualState(FrameworkElement element, string name)
        {
            if (element == null)
                return null;

            IList<VisualStateGroup> groups = VisualStateManager.GetVisualStateGroups(element) as IList<VisualStateGroup>;
            // Names are compared exactly, and the first group with a matching name is returned.
            foreach (VisualStateGroup group in groups)
                if (group.Name == name)
                    return group;

            return null;
        }

        private T FindSimpleVisualChild<T>(DependencyObject element) where T : class
        {
            while (element != null)
            {
                if (element is T)
                    return element as T;

                // Only the first child at each level is followed, so a match in a sibling branch
                // is not found.
                element = VisualTreeHelper.GetChild(element, 0);
            }
            return null;

        }

        public static childItemType FindVisualChildOfType<childItemType>(DependencyObject obj)
 where childItemType : DependencyObject
        {
            // The search is depth-first and pre-order: each child is tested before its own
            // descendants and before its later siblings. It returns null when nothing matches.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is childItemType)
                    return (childItemType)child;

                childItemType childOfChild = FindVisualChildOfType<childItemType>(child);
                if (childOfChild != null)
                    return childOfChild;
            }
            return null;
        }
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            if (!MultipleTemplates) return;

            var listBoxItem = element as ListBoxItem;
            var tableData = item as ElranexTableCellData;
            if (listBoxItem != null && tableData != null)
            {
                // The item's template string is used as a resource key, and the as-cast yields
                // null when no DataTemplate is stored under it.
                listBoxItem.ContentTemplate = Application.Current.Resources[tableData.template] as DataTemplate;
            }
        }
    }
}
