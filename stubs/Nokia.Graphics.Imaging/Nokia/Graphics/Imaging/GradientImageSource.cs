// Replaces the Nokia Imaging SDK's Nokia.Graphics.Imaging.GradientImageSource (not served): an image of a gradient.
using Windows.Foundation;
using Windows.UI;

namespace Nokia.Graphics.Imaging
{
    public sealed class GradientImageSource : ImageProviderBase
    {
        private readonly Size _size;
        private readonly GradientBase _gradient;

        public GradientImageSource(Size size, GradientBase gradient)
        {
            _size = size;
            _gradient = gradient;
        }

        internal override Size ImageSize { get { return _size; } }

        internal override Bitmap Render()
        {
            var bitmap = new Bitmap(_size, ColorMode.Bgra8888);
            for (int y = 0; y < bitmap.Height; y++)
            {
                for (int x = 0; x < bitmap.Width; x++)
                {
                    Color color = _gradient.ColorAt((x + 0.5) / bitmap.Width, (y + 0.5) / bitmap.Height);
                    int p = (y * bitmap.Width + x) * 4;
                    bitmap.Data[p] = color.B;
                    bitmap.Data[p + 1] = color.G;
                    bitmap.Data[p + 2] = color.R;
                    bitmap.Data[p + 3] = color.A;
                }
            }
            return bitmap;
        }
    }
}
