// Replaces the Nokia Imaging SDK's Nokia.Graphics.Imaging.IImageProvider (not served): anything that gives an image.
using Windows.Foundation;

namespace Nokia.Graphics.Imaging
{
    public interface IImageProvider
    {
        IAsyncOperation<ImageProviderInfo> GetInfoAsync();

        /// <summary>Renders the image into the bitmap, stretched to its size.</summary>
        IAsyncOperation<Bitmap> GetBitmapAsync(Bitmap bitmap, OutputOption outputOption);
    }
}
