/*
 * Phone page for browsing the on-demand guide, plus the row data types that its lists bind to.
 * Both image-failure handlers replace a broken thumbnail with the bundled folder image, whatever
 * the bound item is. Category and genre cells carry only a title. Network cells also carry a
 * thumbnail string and premium and trial badges, each with its own Visibility.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using dorledex;
using com.quanezo.tdata.iface;
using dorledex.CustomControls;

namespace NextGenTV {
    public partial class VodGuide : PhoneApplicationPage {
        public VodGuide() {
            InitializeComponent();
        }

        public bool IsIndeterminate { get; set; }
        public String Progress_Indicator_Text { get; set; }

        private void vod_networks_cell_thumb_ImageFailed(object sender, ExceptionRoutedEventArgs e) {
            ((Image)sender).Source = new BitmapImage(new Uri("/skins/folder_genre_99x99.png", UriKind.Relative));
        }

        /// <summary>
        /// Unlike the VodDetails handler, this ignores the play visibility and always uses the
        /// folder image.
        /// </summary>
        private void vod_guide_cell_thumb_ImageFailed(object sender, ExceptionRoutedEventArgs e) {
            ((Image)sender).Source = new BitmapImage(new Uri("/skins/folder_genre_99x99.png", UriKind.Relative));
        }
    }

    public class vod_category_cell : dorledex.ElranexTableCellData {
        public String vod_category_cell_title { get; set; }
    }

    public class vod_genres_cell : dorledex.ElranexTableCellData {
        public String vod_genres_cell_title { get; set; }
    }

    /// <summary>
    /// The badge strings and their Visibility values are separate properties, so each badge needs
    /// both set to appear.
    /// </summary>
    public class vod_networks_cell : dorledex.ElranexTableCellData {
        public String vod_networks_cell_title { get; set; }

        public String vod_networks_cell_thumb { get; set; }

        public String vod_networks_cell_premium_badge { get; set; }

        public String vod_networks_cell_trial_badge { get; set; }

        public Visibility vod_networks_cell_premium_badge_visibility { get; set; }

        public Visibility vod_networks_cell_trial_badge_visibility { get; set; }
    }
}
