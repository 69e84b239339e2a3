/*
 * Extends ListBox to run NextCommand when the user drags past the bottom of the list. On each
 * layout pass it looks for the ScrollViewer in its visual tree, takes that viewer's first visual
 * child, and searches it for a visual state group named VerticalCompression. Once the group is
 * found, it subscribes to the group's state changes and stops listening to layout updates. A
 * change into the CompressionBottom state then executes NextCommand with the list box as
 * parameter. If the template defines no such group, the search repeats on every layout pass.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel;
using System.Windows.Input;
using Telnezo.Api.Model;
using Telnezo.Common.ViewModels.Base;
using GalaSoft.MvvmLight.Command;




namespace Telnezo.Controls
{
    public class InfiniteScrollListBox : ListBox
    {

        #region NextCommand Property
        public static readonly DependencyProperty NextCommandProperty = DependencyProperty.Register(
                  "NextCommand", typeof(ICommand), typeof(InfiniteScrollListBox), new PropertyMetadata(null));
        #endregion

        public InfiniteScrollListBox()
        {
            this.LayoutUpdated += new EventHandler(OnLayoutUpdated);
        }
        #region Properties


        [Description("Command called when ListBox reached to the end.")]
        [Category("InfiniteScroll")]
        public ICommand NextCommand
        {
            get { return (ICommand)GetValue(NextCommandProperty); }
            set { SetValue(NextCommandProperty, value); }
        }




        #endregion

        /// <summary>
        /// LayoutUpdated fires many times, and early passes can run before the template exists, so
        /// detection is retried until it succeeds. The handler is then removed, so the state hook
        /// is attached only once.
        /// </summary>
        private void OnLayoutUpdated(object sender, EventArgs e)
        {

            bool scrollViewHasCompleted = DetectEnd();
            if (scrollViewHasCompleted)
            {
                this.LayoutUpdated -= new EventHandler(OnLayoutUpdated);
            }
        }

        private bool DetectEnd()
        {
            // Any exception during the lookup counts as not found yet, so the next layout pass
            // tries again.
            try
            {
                // The search compares exact runtime types, so a subclass of ScrollViewer would not
                // match.
                ScrollViewer scrollViewer = FindElementRecursive(this, typeof(ScrollViewer)) as ScrollViewer;
                if (scrollViewer != null)
                {
                    // The state groups are read from the viewer's first visual child, the root of
                    // its template, not from the viewer itself.
                    FrameworkElement child = VisualTreeHelper.GetChild(scrollViewer, 0) as FrameworkElement;

                    VisualStateGroup group = FindVisualState(child, "VerticalCompression");
                    if (group != null)
                    {
                        // Returning true makes OnLayoutUpdated unhook itself, leaving this
                        // subscription as the only trigger.
                        group.CurrentStateChanging += new EventHandler<VisualStateChangedEventArgs>(OnCurrentStateChanging);
                        return true;
                    }
                }
            }
            catch (Exception)
            {

                return false;
            }
            return false;

        }

        private void OnCurrentStateChanging(object sender, VisualStateChangedEventArgs e)
        {
            
            // Only the bottom compression state triggers paging; every other state change is
            // ignored.
            if (e.NewState.Name == "CompressionBottom")
            {
                if (NextCommand != null && NextCommand.CanExecute(this))
                {
                    NextCommand.Execute(this);
                }
            }


        }


        /// <summary>
        /// Returns the first group on the element whose Name matches exactly, or null for a null
        /// element or when no group matches.
        /// </summary>
        private VisualStateGroup FindVisualState(FrameworkElement element, string name)
        {
            if (element == null)
                return null;

            var groups = VisualStateManager.GetVisualStateGroups(element);

            foreach (VisualStateGroup group in groups)
            {
                if (group.Name == name)
                {
                    return group;
                }
            }

            return null;

        }




        /// <summary>
        /// Each direct child's exact type is checked before the walk descends into it, and a direct
        /// match returns at once.
        /// </summary>
        private UIElement FindElementRecursive(FrameworkElement parent, Type targetType)
        {
            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            UIElement child = null;
            if (childrenCount > 0)
            {
                for (int i = 0; i < childrenCount; i++)
                {
                    var objChild = VisualTreeHelper.GetChild(parent, i);

                    if (objChild.GetType() == targetType)
                    {
                        return objChild as UIElement;
                    }
                    else
                    {
                        child = FindElementRecursive(VisualTreeHelper.GetChild(parent, i) as FrameworkElement, targetType);
                    }
                }
            }
            return child;

        }


    }
}
