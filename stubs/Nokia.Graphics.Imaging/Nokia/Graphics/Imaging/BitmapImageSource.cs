// Replaces the Nokia Imaging SDK's Nokia.Graphics.Imaging.BitmapImageSource (not served): an image from a bitmap.
using Windows.Foundation;

namespace Nokia.Graphics.Imaging
{
    public sealed class BitmapImageSource : ImageProviderBase
    {
        private readonly Bitmap _bitmap;

        public BitmapImageSource(Bitmap bitmap)
        {
            _bitmap = bitmap;
        }

        internal override Size ImageSize { get { return _bitmap.Dimensions; } }

        internal override Bitmap Render()
        {
            return _bitmap.Clone();
        }
    }
}
