/*
 * Phone page with image-failure handlers for its lists, plus vod_guide_cell, the data type for one
 * guide row. When a thumbnail fails to load, the handler replaces it with a bundled image. For
 * network cells that is always the folder image. For guide cells the choice follows the bound
 * item's vod_guide_cell_play_visibility: Visible gives the television image, anything else gives
 * the folder image. The bound item may be a Show or a vod_guide_cell.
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
    public partial class VodDetails : PhoneApplicationPage {
        public VodDetails() {
            InitializeComponent();
        }

        public bool IsIndeterminate { get; set; }
        public String Progress_Indicator_Text { get; set; }

        private void vod_networks_cell_thumb_ImageFailed(object sender, ExceptionRoutedEventArgs e) {
            ((Image)sender).Source = new BitmapImage(new Uri("/skins/folder_genre_99x99.png", UriKind.Relative));
        }

        private void vod_guide_cell_thumb_ImageFailed(object sender, ExceptionRoutedEventArgs e) {
            // Checks the exact type, so a subclass of Show fails this test and takes the else
            // branch, which reads the item as vod_guide_cell.
            if (((Image)sender).DataContext.GetType () == typeof (Show)) {
                // Example: a Show whose play marker is Visible gets television_99x99.png; a
                // Collapsed one gets folder_genre_99x99.png.
                if ((((Image)sender).DataContext as Show).vod_guide_cell_play_visibility == Visibility.Visible) {
                    ((Image)sender).Source = new BitmapImage(new Uri("/skins/television_99x99.png", UriKind.Relative));
                } else {
                    ((Image)sender).Source = new BitmapImage(new Uri("/skins/folder_genre_99x99.png", UriKind.Relative));
                }
            } else {
                if ((((Image)sender).DataContext as vod_guide_cell).vod_guide_cell_play_visibility == Visibility.Visible) {
                    ((Image)sender).Source = new BitmapImage(new Uri("/skins/television_99x99.png", UriKind.Relative));
                } else {
                    ((Image)sender).Source = new BitmapImage(new Uri("/skins/folder_genre_99x99.png", UriKind.Relative));
                }
            }
        }
    }

    /// <summary>
    /// Bindable row data with text, thumbnail, badge and play fields, each paired with a
    /// Visibility. The properties raise no change notifications, so values should be set before
    /// binding.
    /// </summary>
    public class vod_guide_cell : dorledex.ElranexTableCellData {
        public String vod_guide_cell_subtitle { get; set; }

        public String vod_guide_cell_title { get; set; }

        public String vod_guide_cell_thumb { get; set; }

        public String vod_guide_cell_premium_badge { get; set; }

        public String vod_guide_cell_trial_badge { get; set; }

        public String vod_guide_cell_play { get; set; }

        public Visibility vod_guide_cell_premium_badge_visibility { get; set; }

        public Visibility vod_guide_cell_trial_badge_visibility { get; set; }

        /// <summary>
        /// Also chooses the fallback thumbnail in vod_guide_cell_thumb_ImageFailed.
        /// </summary>
        public Visibility vod_guide_cell_play_visibility { get; set; }
    }
}
