// Replaces the Nokia Imaging SDK's Nokia.Graphics.Imaging.ImageProviderInfo (not served): what an image provider gives.
using Windows.Foundation;

namespace Nokia.Graphics.Imaging
{
    public sealed class ImageProviderInfo
    {
        internal ImageProviderInfo(Size imageSize)
        {
            ImageSize = imageSize;
        }

        public Size ImageSize { get; private set; }
    }
}
