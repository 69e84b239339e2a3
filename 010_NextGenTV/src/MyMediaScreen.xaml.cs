/*
 * Code-behind for the my media page. It loads its layout and supplies fallback thumbnails when
 * images in the recents and reminders lists fail to load.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Windows.Media.Imaging;
using dorledex.CustomControls;

namespace NextGenTV
{
    public partial class MyMediaScreen : PhoneApplicationPage
    {
        public MyMediaScreen()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The fallback depends on the bound cell: if its progress row is Collapsed the television
        /// image is used, and otherwise the genre folder image. The Image's DataContext must be a
        /// recents_guide_cell for the property read to work.
        /// </summary>
        private void recents_guide_cell_thumb_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
            if ((((Image)sender).DataContext as recents_guide_cell).recents_guide_cell_progress_visibility == Visibility.Collapsed)
                (sender as Image).Source = new BitmapImage(new Uri("/skins/television_99x99.png", UriKind.Relative));
            else
                (sender as Image).Source = new BitmapImage(new Uri("/skins/folder_genre_99x99.png", UriKind.Relative));
        }

        /// <summary>
        /// Reminder thumbnails fall back to the television image whatever the bound cell holds.
        /// </summary>
        private void reminders_guide_cell_thumb_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
            (sender as Image).Source = new BitmapImage(new Uri("/skins/television_99x99.png", UriKind.Relative));
        }


    }
}
