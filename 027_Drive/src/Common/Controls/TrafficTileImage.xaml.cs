/*
 * Renders a commute live-tile face. Update fills the texts, traffic bar and corner icon from the
 * current route state, and SetState then sizes the control to a normal or wide tile and lays it
 * out. Update stores whether the app is online and enabled and whether traffic was shown, and
 * SetState reads those fields, so Update has to run first for SetState to show the traffic bar.
 * Update picks one branch in a fixed order: disabled, offline, location off, real traffic data,
 * and finally a fallback that shows only the destination.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Drive.Common.Assets.i18n;
using Drive.Common.Entities;
using Drive.Utils;
using System.Windows.Media.Imaging;

namespace Drive.Common.Controls
{
    public partial class TrafficTileImage : UserControl
    {
        #region Constants
        /// <summary>
        /// These are the pixel sizes of the square and wide tiles that SetState lays the control
        /// out at.
        /// </summary>
        private static readonly Size NORMAL_TILE_SIZE = new Size(336, 336);
        private static readonly Size WIDE_TILE_SIZE = new Size(691, 336);
        private const string NORMAL_CORNER_ICON = "/Assets/Images/commute_tile_corner_normal.png";
        private const string WARNING_CORNER_ICON = "/Assets/Images/commute_tile_corner_warning.png";
        #endregion
        #region Private Properties
        private bool isOnline;
        private bool isEnabled;
        private bool hasTraffic;
        #endregion

        #region Public Methods
        public TrafficTileImage()
        {
            InitializeComponent();
        }

        public void Update(TimeSpan estimatedTime, string destinationName, IEnumerable<TrafficInfo> trafficLine, WarningLevel warningLevel, bool isOnline, bool isGPSEnabled, bool isEnabled)
        {
            this.isOnline = isOnline;
            this.isEnabled = isEnabled;

            // True selects the normal corner icon and false selects the warning one.
            var changeIcon = true;

            if (!isEnabled)
            {
                TimeToArriveUnit.Text = StringResources.WP_Drive_MyCommute_LiveTile_deactivated;
                Destination.Text = StringResources.WP_Drive_MyCommute_LiveTile_deactivated_1;
                TimeToArriveValue.Visibility = Visibility.Collapsed;
                UpdatedTime.Visibility = Visibility.Collapsed;
                changeIcon = false;
            }
            else if (!isOnline)
            {
                TimeToArriveUnit.Text = StringResources.WP_Drive_MyCommute_LiveTile_offline;
                Destination.Text = StringResources.WP_Drive_MyCommute_LiveTile_offline_1;
                TimeToArriveValue.Visibility = Visibility.Collapsed;
                UpdatedTime.Visibility = Visibility.Collapsed;
                changeIcon = false;
            }
            else if (!isGPSEnabled)
            {
                TimeToArriveUnit.Text = StringResources.WP_Drive_MyCommute_LiveTile_disabled;
                Destination.Text = StringResources.WP_Drive_MyCommute_Location_Off;
                TimeToArriveValue.Visibility = Visibility.Collapsed;
                UpdatedTime.Visibility = Visibility.Collapsed;
                changeIcon = false;
            }
            else if (estimatedTime != TimeSpan.Zero && trafficLine != null && trafficLine.Any())
            {

                // A blocked route shows the blocked status text instead of a duration.
                if (warningLevel != WarningLevel.Blocked)
                {
                    var measure = TimeHelper.GetReadableMeasure(estimatedTime.TotalSeconds, true);
                    TimeToArriveValue.Text = measure.Value;
                    TimeToArriveUnit.Text = measure.Unit;
                    TimeToArriveUnit.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
                }
                else
                {
                    TimeToArriveUnit.Text = StringResources.WP_Drive_MyCommute_Status_blocked;
                }

                // The {1:t} format writes the current time in the culture's short time pattern.
                UpdatedTime.Text = string.Format("{0} {1:t}", StringResources.WP_Drive_MyCommute_LiveTile_timestamp, DateTime.Now);
                Destination.Text = string.Format("{0} {1}", StringResources.WP_Drive_MyCommute_to, destinationName);
                // Only a normal warning level keeps the normal corner icon; any other level in
                // this branch selects the warning icon.
                changeIcon = warningLevel == WarningLevel.Normal;

                TrafficLine.TrafficGraph = trafficLine;
                // Only this branch sets the flag, and no branch clears it.
                hasTraffic = true;
            }
            else
            {
                TimeToArriveUnit.Text = string.Format("{0} {1}", StringResources.WP_Drive_MyCommute_to, destinationName);
                Destination.Text = StringResources.WP_Drive_MyCommute_LiveTile_offline_2;
                TimeToArriveValue.Visibility = Visibility.Collapsed;
                UpdatedTime.Visibility = Visibility.Collapsed;
                changeIcon = true;
            }

            CornerImage.Source = new BitmapImage(new Uri(changeIcon ? NORMAL_CORNER_ICON : WARNING_CORNER_ICON, UriKind.Relative));

        }

        public void SetState(bool isWide)
        {
            // The traffic bar's visibility is toggled only when the last Update was online and
            // enabled and traffic has been shown; otherwise it is left as it is.
            if (isOnline && isEnabled && hasTraffic)
            {
                TrafficLineContainer.Visibility = isWide ? Visibility.Visible : Visibility.Collapsed;
            }

            #region Make things great again
            var bitmapSize = isWide ? WIDE_TILE_SIZE : NORMAL_TILE_SIZE;
            // The layout root fills the tile minus its own margins; for example, a wide tile with
            // 12-pixel margins on every side gives 667 by 312.
            var layoutRootSize = new Size(bitmapSize.Width - LayoutRoot.Margin.Left - LayoutRoot.Margin.Right, bitmapSize.Height - LayoutRoot.Margin.Top - LayoutRoot.Margin.Bottom);

            LayoutRoot.Height = layoutRootSize.Height;
            LayoutRoot.Width = layoutRootSize.Width;

            // Layout runs explicitly so that the new size applies even while the control is not on
            // screen. Measure and Arrange then give the whole control the tile's exact pixel size.
            LayoutRoot.UpdateLayout();

            this.Measure(bitmapSize);
            this.Arrange(new Rect(0, 0, bitmapSize.Width, bitmapSize.Height));
            #endregion
        }

        #endregion
    }
}
