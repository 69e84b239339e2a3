// Stands in for the maps SDK's Nokia.Maps.OneWorld markers and their images.
using System;
using System.Device.Location;
using System.Windows;

namespace Nokia.Maps.OneWorld
{
    public interface IMarker
    {
        GeoCoordinate Location { get; set; }
        string Title { get; set; }
    }

    public class BubbleMarker : IMarker
    {
        public BubbleMarker()
        {
            LiveSightImages = new LiveSightImages();
        }

        public GeoCoordinate Location { get; set; }
        public string Title { get; set; }
        public MarkerImage MarkerImage { get; set; }
        public LiveSightImages LiveSightImages { get; private set; }
    }

    public class LiveSightImages
    {
        public MarkerImage TiltedUpImage { get; set; }
        public MarkerImage TiltedDownImage { get; set; }
    }

    public class MarkerImage
    {
        public RasterImageData ImageData { get; set; }
    }

    /// <summary>An image of the given size whose pixels come from a provider.</summary>
    public class RasterImageData
    {
        public RasterImageData(Size size)
        {
            Size = size;
        }

        public Size Size { get; set; }
        public AppResourceImageDataProvider Provider { get; private set; }

        public void SetDataAsync(AppResourceImageDataProvider provider)
        {
            Provider = provider;
        }
    }

    /// <summary>An image from the app's resources.</summary>
    public class AppResourceImageDataProvider
    {
        public AppResourceImageDataProvider(Uri uri)
        {
            Uri = uri;
        }

        public Uri Uri { get; private set; }
    }
}
