// Stand-in for the phone's Windows.UI.Xaml.Media.Imaging.WriteableBitmap (Windows Runtime XAML): a BGRA
// pixel buffer of the given size.
using Windows.Storage.Streams;

namespace Windows.UI.Xaml.Media.Imaging
{
    public sealed class WriteableBitmap : BitmapSource
    {
        private readonly Buffer pixels;

        public WriteableBitmap(int pixelWidth, int pixelHeight)
        {
            PixelWidth = pixelWidth;
            PixelHeight = pixelHeight;
            pixels = new Buffer((uint)(pixelWidth * pixelHeight * 4));
            pixels.Length = pixels.Capacity;
        }

        public IBuffer PixelBuffer
        {
            get { return pixels; }
        }
    }
}
