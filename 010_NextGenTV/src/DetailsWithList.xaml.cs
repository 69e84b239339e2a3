/*
 * Page with the same two progress-indicator auto-properties as Details, plus a fallback image for
 * list thumbnails that fail to load.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Windows.Media.Imaging;

namespace NextGenTV
{
    public partial class DetailsWithList : PhoneApplicationPage
    {

        public bool IsIndeterminate
        {
            get;
            set;
        }
        public string Progress_Indicator_Text
        {
            get;
            set;
        }
        
        public DetailsWithList()
        {
            InitializeComponent();
        }
        
        private void vod_guide_cell_thumb_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {            
                // Expects the image's DataContext to be a vod_guide_cell; when its play visibility
                // is Visible the television image replaces the failed source, otherwise the folder
                // image does.
                if ((((Image)sender).DataContext as vod_guide_cell).vod_guide_cell_play_visibility == Visibility.Visible)
                    (sender as Image).Source = new BitmapImage(new Uri("/skins/television_99x99.png", UriKind.Relative));
                else
                    (sender as Image).Source = new BitmapImage(new Uri("/skins/folder_genre_99x99.png", UriKind.Relative));            
    
        }
    }
}
