/*
 * Hosts content in a templated scroll area with a title bar and a bar of scroll buttons, and
 * rearranges the template's grid between portrait and landscape. Template parts are looked up only
 * when Loaded fires. Before that, the orientation and any restored scroll offset are only stored,
 * and the Loaded handler applies them. Scrolling commands and tombstone state go through the
 * buttons bar, which is wired to the scroll viewer on load.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Drive.FrameworkExtensions;
using Microsoft.Phone.Controls;

namespace Drive.Controls
{
    public class ScrollableContainer : ContentControl
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title",
            typeof(string), typeof(ScrollableContainer), null);

        public static readonly DependencyProperty TitleFlowDirectionProperty =
            DependencyProperty.Register("TitleFlowDirection",
            typeof(FlowDirection), typeof(ScrollableContainer), null);

        /// <summary>
        /// Keeps the last value set, even one set before loading, so OnLoaded can apply it again.
        /// </summary>
        private PageOrientation orientation;
        private FrameworkElement titleBar;
        private ScrollViewer scrollableContentsPanel;
        private ScrollButtonsBar buttonsBar;

        /// <summary>
        /// Becomes true in OnLoaded and keeps the Orientation setter away from template parts that
        /// are still null.
        /// </summary>
        private bool isLoaded;

        /// <summary>
        /// Holds an offset read from saved state while the buttons bar did not exist yet; zero
        /// means there is nothing to restore.
        /// </summary>
        private double tombstoneVerticalOffset = 0;

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public FlowDirection TitleFlowDirection
        {
            get { return (FlowDirection)GetValue(TitleFlowDirectionProperty); }
            set { SetValue(TitleFlowDirectionProperty, value); }
        }

        public double VerticalOffset
        {
            get
            {
                return scrollableContentsPanel.VerticalOffset;
            }
            set
            {
                scrollableContentsPanel.ScrollToVerticalOffset(value);
            }
        }

        public PageOrientation Orientation
        {
            get
            {
                return orientation;
            }

            set
            {
                orientation = value;
                // Before Loaded the value is only stored, and OnLoaded assigns it again to apply
                // the layout.
                if (isLoaded)
                {
                    switch (value)
                    {
                        case PageOrientation.Landscape:
                        case PageOrientation.LandscapeLeft:
                        case PageOrientation.LandscapeRight:
                            SetLandscapeOrientation();
                            break;
                        default:
                            SetPortraitOrientation();
                            break;
                    }

                    buttonsBar.Orientation = value;
                }
            }
        }

        /// <summary>
        /// Does nothing until OnLoaded has found the buttons bar, and the same holds for
        /// ScrollToIndex and SaveStateTo.
        /// </summary>
        public void UpdateScrollButtons()
        {
            if (buttonsBar != null)
            {
                buttonsBar.UpdateOffsets();
            }
        }

        public ScrollableContainer()
        {
            DefaultStyleKey = typeof(ScrollableContainer);
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            isLoaded = true;
            titleBar = GetTemplateChild("TitleBar") as FrameworkElement;
            scrollableContentsPanel = GetTemplateChild("ScrollableContentsPanel") as ScrollViewer;
            buttonsBar = GetTemplateChild("ButtonsBar") as ScrollButtonsBar;

            buttonsBar.ConnectTo(scrollableContentsPanel);

            // Set orientation
            Orientation = orientation;

            // A nonzero value here came from LoadStateFrom before the template existed. The scroll
            // runs through Deferred.Execute with zero delay instead of inline. The field is then
            // reset, so a later Loaded event does not scroll again. The offset is truncated to
            // int, so 240.6 scrolls to 240.
            if (tombstoneVerticalOffset != 0)
            {
                Action scrollAfterRender = () =>
                {
                    buttonsBar.ScrollTo((int)tombstoneVerticalOffset);
                    tombstoneVerticalOffset = 0;
                };

                Deferred.Execute(scrollAfterRender
                    , 0);
            }
        }

        private void SetLandscapeOrientation()
        {
            // In landscape the buttons bar moves to column 1 and spans rows 0 to 2, beside the
            // title and contents, which each keep to one column.
            Grid.SetRow(buttonsBar, 0);
            Grid.SetRowSpan(buttonsBar, 3);
            Grid.SetColumn(buttonsBar, 1);

            Grid.SetColumnSpan(titleBar, 1);
            Grid.SetColumnSpan(scrollableContentsPanel, 1);
            Grid.SetColumnSpan(buttonsBar, 1);
        }

        private void SetPortraitOrientation()
        {
            // In portrait the buttons bar sits in row 2 under the contents, and all three parts
            // span both columns.
            Grid.SetRow(buttonsBar, 2);
            Grid.SetRowSpan(buttonsBar, 1);
            Grid.SetColumn(buttonsBar, 0);

            Grid.SetColumnSpan(titleBar, 2);
            Grid.SetColumnSpan(scrollableContentsPanel, 2);
            Grid.SetColumnSpan(buttonsBar, 2);
        }

        public void ScrollToIndex(int index, bool useAnimation = true)
        {
            if (buttonsBar != null)
            {
                buttonsBar.ScrollToIndex(index, useAnimation);
            }
        }

        public void SaveStateTo(IDictionary<string, object> state)
        {
            if (buttonsBar != null)
            {
                buttonsBar.SaveStateTo(state);
            }
        }

        public void LoadStateFrom(IDictionary<string, object> state)
        {
            if (buttonsBar != null)
            {
                buttonsBar.LoadStateFrom(state);
            }
            else if (state.ContainsKey("ScrollButtonBar.VerticalOffset"))
            {
                tombstoneVerticalOffset = (double) state["ScrollButtonBar.VerticalOffset"];
                state.Remove("ScrollButtonBar.VerticalOffset");
            }
        }
    }
}
