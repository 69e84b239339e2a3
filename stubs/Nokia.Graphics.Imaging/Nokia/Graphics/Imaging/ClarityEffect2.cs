// Replaces the photo editor's ClarityEffect2 (not served): local contrast. The difference between the picture and a
// wide blur of it is added back, by the level (0 none, 1 as much again; negative levels soften).
using Windows.Foundation;

namespace Nokia.Graphics.Imaging
{
    public sealed class ClarityEffect2 : ImageProviderBase
    {
        private readonly IImageProvider _source;

        public ClarityEffect2(IImageProvider source)
        {
            _source = source;
        }

        public double Level { get; set; }

        internal override Size ImageSize { get { return ((ImageProviderBase)_source).ImageSize; } }

        internal override Bitmap Render()
        {
            Bitmap source = RenderOf(_source);
            Bitmap blurred = PixelMath.Blur(source, System.Math.Max(2, System.Math.Max(source.Width, source.Height) / 50));
            var result = new Bitmap(source.Width, source.Height, source.ColorMode);
            for (int p = 0; p < result.Data.Length; p++)
            {
                result.Data[p] = (p & 3) == 3 ? source.Data[p] : PixelMath.Clamp(source.Data[p] + Level * (source.Data[p] - blurred.Data[p]));
            }
            return result;
        }
    }
}
