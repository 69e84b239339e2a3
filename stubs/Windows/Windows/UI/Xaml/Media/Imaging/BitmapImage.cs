// Stand-in for the phone's Windows.UI.Xaml.Media.Imaging.BitmapImage (Windows Runtime XAML): an image named
// by URI; nothing is decoded here.
using System;

namespace Windows.UI.Xaml.Media.Imaging
{
    public sealed class BitmapImage : BitmapSource
    {
        public BitmapImage()
        {
        }

        public BitmapImage(Uri uriSource)
        {
            UriSource = uriSource;
        }

        public Uri UriSource { get; set; }
    }
}
