/*
 * Shows one commute's content as a grid loaded from its XAML: an address text block above a list
 * box. The list box's rows are rebuilt from scratch whenever the track items or the traffic update
 * text change. The track items come first, followed by one optional traffic-timestamp text block
 * as the final row.
 */
namespace Drive.Controls
{
    using Drive.FrameworkExtensions;
    using Drive.Controls.Interfaces;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    public class CommutePivotItemContent : Grid, ICommutePivotItemContent
    {
        private IList<ITrackListItem> trackList;
        private TextBlock trafficTimestamp;
        internal TextBlock CommuteAddressControl;
        internal ListBox TrackListBox;
        private bool _contentLoaded;

        public CommutePivotItemContent()
        {
            this.InitializeComponent();
        }
        
        /// <summary>
        /// Builds a fresh list on every call and assigns it as ItemsSource, so the list box always
        /// sees a new collection. If the track list is null, only the timestamp row, if any, is
        /// shown; if both are null, the list box is empty.
        /// </summary>
        private void UpdateListBox()
        {
            List<object> list = new List<object>();
            if (this.trackList != null)
            {
                list.AddRange(this.trackList);
            }
            if (this.trafficTimestamp != null)
            {
                list.Add(this.trafficTimestamp);
            }
            this.TrackListBox.ItemsSource = list;
        }

        public IList<ITrackListItem> TrackListItems
        {
            get
            {
                return this.trackList;
            }
            set
            {
                // Replacing the list reference is what triggers a refresh; changing the contents
                // of the same list afterwards does not.
                this.trackList = value;
                this.UpdateListBox();
            }
        }

        public string CommuteAddress
        {
            get
            {
                return this.CommuteAddressControl.Text;
            }
            set
            {
                CommuteAddressControl.Text = value;
            }
        }

        public string TrafficUpdateInfo
        {
            set
            {
                // Created lazily on first use and reused afterwards, so its styling is applied
                // only once. The colour is opaque grey, with 255 alpha and 170 for each channel.
                if (this.trafficTimestamp == null)
                {
                    this.trafficTimestamp = new TextBlock();
                    this.trafficTimestamp.Margin = new Thickness(24, 11, 0, 11);
                    this.trafficTimestamp.Foreground = new SolidColorBrush(Color.FromArgb(0xff, 170, 170, 170));
                    this.trafficTimestamp.FontSize = 21;
                    this.trafficTimestamp.FontFamily = AppResources.Get<FontFamily>("UI_Application_FontFamily");
                }
                this.trafficTimestamp.Text = value;
                // Rebuilds the rows so the timestamp is appended, or refreshed, as the last row.
                this.UpdateListBox();
            }
        }

        [DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            Application.LoadComponent(this, new Uri("/Drive;component/Controls/CommutePivotItemContent.xaml", UriKind.Relative));
            this.CommuteAddressControl = (TextBlock)base.FindName("CommuteAddressControl");
            this.TrackListBox = (ListBox)base.FindName("TrackListBox");
        }
    }
}
