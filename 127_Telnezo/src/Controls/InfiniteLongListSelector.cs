/*
 * Extends LongListSelector to track which view-model items are on screen and to ask for more data
 * when the end is reached. The constructor hooks both realization events. Each realized or
 * unrealized item container has its VMBase content's IsRealized flag set to match. When the
 * realized item is the same object as the last entry of ItemsSource, NextCommand runs with the
 * control itself as its parameter. ScrollToFirst scrolls back to the first entry when there is
 * one.
 */
using System.Windows;
using Microsoft.Phone.Controls;
using System.ComponentModel;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using Telnezo.Common.ViewModels.Base;
using Telnezo.Api.Model;


namespace Telnezo.Controls
{
    /// <summary>
    /// LongListSelector with Dynamically Loading feature.
    /// NextCommand: the command will be called when ListBox reached to the end.
    /// </summary>
    public class InfiniteLongListSelector : LongListSelector
    {
        #region NextCommand Property
        public static readonly DependencyProperty NextCommandProperty = DependencyProperty.Register(
                  "NextCommand", typeof(ICommand), typeof(InfiniteLongListSelector), new PropertyMetadata(null));
        #endregion

        #region PrevCommand Property
        public static readonly DependencyProperty PrevCommandProperty = DependencyProperty.Register(
                  "PrevCommand", typeof(ICommand), typeof(InfiniteLongListSelector), new PropertyMetadata(null));
        #endregion

        public InfiniteLongListSelector()
        {
            this.ItemUnrealized += OnItemUnRealized;
            this.ItemRealized += OnItemRealized;
        }

        private void OnItemRealized(object sender, ItemRealizationEventArgs e)
        {
            // Only data items count; group headers and list header or footer containers are
            // ignored.
            if (e.ItemKind == LongListSelectorItemKind.Item)
            {
                // Content that is not a VMBase is skipped, so neither the flag nor paging applies
                // to it.
                var visibleItem = e.Container.Content as VMBase;
                if (visibleItem != null)
                {
                    visibleItem.IsRealized = true;

                    // The item just realized is compared with the final entry of ItemsSource, so
                    // paging starts only once the very last item comes into view.
                    var lastItem = this.ItemsSource[this.ItemsSource.Count - 1];
                    if (visibleItem == lastItem)
                    {
                        // If the command reports it cannot execute, reaching the end does nothing.
                        // Nothing retries until the last item is realized again.
                        if (NextCommand != null && NextCommand.CanExecute(this))
                        {
                            NextCommand.Execute(this);
                        }
                    }


                }
            }
        }

        /// <summary>
        /// Mirrors OnItemRealized by clearing the flag, so a view model can tell it has left the
        /// realized set.
        /// </summary>
        private void OnItemUnRealized(object sender, ItemRealizationEventArgs e)
        {
            if (e.ItemKind == LongListSelectorItemKind.Item)
            {
                var visibleItem = e.Container.Content as VMBase;
                if (visibleItem != null)
                {
                    visibleItem.IsRealized = false;
                }
            }
        }

        #region Properties


        [Description("Command called when ListBox reached to the end.")]
        [Category("InfiniteScroll")]
        public ICommand NextCommand
        {
            // CLR wrapper over the dependency property, so XAML can set or bind the command.
            get { return (ICommand)GetValue(NextCommandProperty); }
            set { SetValue(NextCommandProperty, value); }
        }

        [Category("InfiniteScroll")]
        [Description("Command called when ListBox reached to the beginning.")]
        public ICommand PrevCommand
        {
            get { return (ICommand)GetValue(PrevCommandProperty); }
            set { SetValue(PrevCommandProperty, value); }
        }




        #endregion

        /// <summary>
        /// Does nothing for a null or empty source; otherwise scrolls to the first item object.
        /// </summary>
        public void ScrollToFirst()
        {
            if (this.ItemsSource != null && this.ItemsSource.Count > 0)
            {
                this.ScrollTo(this.ItemsSource[0]);
            }

        }


    }
}
