/*
 * Favorites page with data classes for its vod and live cells. The page's two ImageFailed handlers
 * replace a broken thumbnail with a bundled skin image. The cell classes add thumbnail, title and
 * badge visibility to ElranexTableCellData as plain auto-properties.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using dorledex;
using System.Windows.Media.Imaging;

namespace NextGenTV
{
    public partial class FavoritesScreen : PhoneApplicationPage
    {
        public FavoritesScreen()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Any failed vod thumbnail gets the folder image, whatever its cell data holds.
        /// </summary>
        private void favorites_vod_cell_thumb_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
            (((Image)sender)).Source = new BitmapImage(new Uri("/skins/folder_genre_99x99.png", UriKind.Relative));
        }

        /// <summary>
        /// Live thumbnails always get the television image, without checking the cell's play
        /// visibility.
        /// </summary>
        private void favorites_live_cell_thumb_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
            (((Image)sender)).Source = new BitmapImage(new Uri("/skins/television_99x99.png", UriKind.Relative));
        }
    }
    /// <summary>
    /// Unlike favorites_live_cell it carries a network string and has no play visibility.
    /// </summary>
    public class favorites_vod_cell : ElranexTableCellData
    {
        public string favorites_vod_cell_thumb { get; set; }
        public string favorites_vod_cell_title { get; set; }
        
        public string favorites_vod_cell_network { get; set; }
        public Visibility favorites_vod_cell_premium_badge_visibility { get; set; }
        public Visibility favorites_vod_cell_trial_badge_visibility { get; set; }
        public favorites_vod_cell() { }
    }
    public class favorites_live_cell : ElranexTableCellData
    {
        public string favorites_live_cell_thumb { get; set; }
        public string favorites_live_cell_title { get; set; }
        public Visibility favorites_live_cell_play_visibility { get; set; }
        public Visibility favorites_live_cell_premium_badge_visibility { get; set; }
        public Visibility favorites_live_cell_trial_badge_visibility { get; set; }

        public favorites_live_cell() { }
    }
}
