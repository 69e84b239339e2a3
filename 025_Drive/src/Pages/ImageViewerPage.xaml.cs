/*
 * Displays a single image named by the ImageSource query parameter. The image is loaded from
 * isolated storage when the value carries the isostore: prefix and from a URI otherwise, and the
 * bitmap is released when the page is left.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Drive.Services;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Windows.Media.Imaging;

namespace Drive.Pages
{
    public partial class ImageViewerPage : PhoneApplicationPage
    {
        const string IsoStorePrefix = "isostore:";

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            string imageSource = NavigationContext.QueryString.ContainsKey("ImageSource")
                                 ? NavigationContext.QueryString["ImageSource"]
                                 : null;

            BitmapImage image = GetImageFromSource(imageSource);

            Image.Source = image;
        }

        static BitmapImage GetImageFromSource(string source)
        {
            if (string.IsNullOrEmpty(source))
            {
                return null;
            }

            // The prefix check ignores case and requires at least one character after the prefix.
            // "ISOSTORE:maps/a.png" loads "maps/a.png", while a bare "isostore:" falls through to
            // the URI path.
            if ((source.Length > IsoStorePrefix.Length) && (source.ToLower().Substring(0, IsoStorePrefix.Length).Equals(IsoStorePrefix)))
            {
                return FileManager.LoadImage(source.Substring(IsoStorePrefix.Length));
            }

            Uri uri;
            // A string that is not a valid URI produces no image rather than an exception.
            bool isUriCreated = Uri.TryCreate(source, UriKind.RelativeOrAbsolute, out uri);
            return (isUriCreated) ? new BitmapImage(uri) : null;
        }

        public ImageViewerPage()
        {
            this.InitializeComponent();
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            var image = Image.Source as BitmapImage;
            if (image != null)
            {
                // Clearing UriSource as well as Source drops the page's hold on the bitmap once it
                // is left.
                image.UriSource = null;
            }
            Image.Source = null;
        }
    }
}
