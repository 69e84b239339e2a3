/*
 * Code-behind for the album page, whose only handler removes a video from the album through a
 * context menu on the AlbumLB list.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Valraria.Library.Conversion;
using Valraria.Library.Imaging;
using Valraria.Model.DataContracts.Albums;
using Valraria.Model.DataContracts.Group;
using Valraria.ViewModel;

namespace Valraria.View.Album
{
    public partial class AlbumView : PhoneApplicationPage
    {
        public AlbumView()
        {
            InitializeComponent();
        }

        //Remove videos from album
        private void RemoveClicked(object sender, RoutedEventArgs e)
        {
            // Maps the menu's data item back to its ListBoxItem in AlbumLB; a null container means
            // the item isn't in the list, so nothing is removed.
            var x = AlbumLB.ItemContainerGenerator.ContainerFromItem((sender as MenuItem).DataContext) as ListBoxItem;

            if (x == null) return;

            // A new locator is built on each click, and the view model is reached through its
            // Album property.
            var vml = new ViewModelLocator();
            vml.Album.RemoveVideoFromAlbum.Execute((AlbumVideoDetails)x.DataContext);
        }     
    }
}
