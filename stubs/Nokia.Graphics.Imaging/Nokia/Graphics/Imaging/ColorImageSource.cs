// Replaces the Nokia Imaging SDK's Nokia.Graphics.Imaging.ColorImageSource (not served): an image of one colour.
using Windows.Foundation;
using Windows.UI;

namespace Nokia.Graphics.Imaging
{
    public sealed class ColorImageSource : ImageProviderBase
    {
        private readonly Size _size;
        private readonly Color _color;

        public ColorImageSource(Size size, Color color)
        {
            _size = size;
            _color = color;
        }

        internal override Size ImageSize { get { return _size; } }

        internal override Bitmap Render()
        {
            var bitmap = new Bitmap(_size, ColorMode.Bgra8888);
            for (int p = 0; p < bitmap.Data.Length; p += 4)
            {
                bitmap.Data[p] = _color.B;
                bitmap.Data[p + 1] = _color.G;
                bitmap.Data[p + 2] = _color.R;
                bitmap.Data[p + 3] = _color.A;
            }
            return bitmap;
        }
    }
}
