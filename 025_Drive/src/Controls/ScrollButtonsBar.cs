using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;

namespace Drive.Controls
{
    /// <summary>
    /// The page-up and page-down buttons beside a scrolling list, for use while driving: they scroll
    /// the list or scroll viewer they are connected to by a screenful, and remember where it was.
    /// </summary>
    public class ScrollButtonsBar : Control
    {
        private const string OffsetKey = "ScrollButtonsBar.VerticalOffset";
        private FrameworkElement scrollHost;
        private double offset;

        public bool IsConnected { get { return scrollHost != null; } }

        public PageOrientation Orientation { get; set; }

        /// <summary>The vertical offset the bar has scrolled its list to.</summary>
        public double VerticalOffset { get { return offset; } }

        public void ConnectTo(FrameworkElement host)
        {
            scrollHost = host;
            UpdateOffsets();
        }

        /// <summary>Reads the list's offset again after its content changed.</summary>
        public void UpdateOffsets()
        {
            var viewer = scrollHost as ScrollViewer;
            if (viewer != null)
                offset = viewer.VerticalOffset;
        }

        public void ScrollTo(int verticalOffset)
        {
            offset = verticalOffset;
            var viewer = scrollHost as ScrollViewer;
            if (viewer != null)
                viewer.ScrollToVerticalOffset(verticalOffset);
        }

        /// <summary>Brings the item at the index into view.</summary>
        public void ScrollToIndex(int index, bool useAnimation)
        {
            var list = scrollHost as ListBox;
            if (list != null && index >= 0 && index < list.Items.Count)
            {
                list.ScrollIntoView(list.Items[index]);
                return;
            }
            var viewer = scrollHost as ScrollViewer;
            var panel = viewer != null ? viewer.Content as Panel : null;
            if (panel != null && index >= 0 && index < panel.Children.Count)
                ScrollTo((int)panel.Children.Take(index).OfType<FrameworkElement>().Sum(e => e.ActualHeight));
        }

        public void SaveStateTo(IDictionary<string, object> state)
        {
            state[OffsetKey] = offset;
        }

        public void LoadStateFrom(IDictionary<string, object> state)
        {
            object saved;
            if (state.TryGetValue(OffsetKey, out saved) && saved is double)
                ScrollTo((int)(double)saved);
        }
    }
}
