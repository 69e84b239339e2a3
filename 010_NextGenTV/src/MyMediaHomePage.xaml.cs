/*
 * Code-behind for a user control whose only logic replaces a thumbnail that fails to load with a
 * local fallback image chosen from the item's bound data.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using GoogleAnalytics;
using Coding4Fun.Phone.Controls;
using Microsoft.Phone.Shell;
using dorledex;
using dorledex.CustomControls;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;


namespace NextGenTV
{
    public partial class MyMediaHomePage : UserControl
    {
        public MyMediaHomePage()
        {
            InitializeComponent();

        }

        private void mymedia_guide_cell_thumb_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
            // When the bound mymedia_guide_cell has its progress visibility Collapsed, the
            // television image is used; when it is Visible, the folder image is used.
            if (((sender as Image).DataContext as mymedia_guide_cell).mymedia_guide_cell_progress_visibility == Visibility.Collapsed)
            {
                (sender as Image).Source = new BitmapImage(new Uri("/skins/television_99x99.png", UriKind.Relative));                
            }
            else
            {
                (sender as Image).Source = new BitmapImage(new Uri("/skins/folder_genre_99x99.png", UriKind.Relative));

            }
        }
    }
}
