// Replaces the Nokia Imaging SDK's Nokia.Graphics.Imaging.InteractiveForegroundSegmenter (not served): a mask of the
// foreground (white) and background (black), from the strokes drawn on the annotations image in the foreground and
// background colours: each pixel goes to the side whose stroked pixels' mean colour is nearer to its own.
using Windows.Foundation;
using Windows.UI;

namespace Nokia.Graphics.Imaging
{
    public sealed class InteractiveForegroundSegmenter : ImageProviderBase
    {
        private readonly IImageProvider _source;

        public InteractiveForegroundSegmenter(IImageProvider source)
        {
            _source = source;
        }

        public double Quality { get; set; }

        public IImageProvider AnnotationsSource { get; set; }

        public Color ForegroundColor { get; set; }

        public Color BackgroundColor { get; set; }

        internal override Size ImageSize { get { return ((ImageProviderBase)_source).ImageSize; } }

        internal override Bitmap Render()
        {
            Bitmap source = RenderOf(_source);
            Bitmap strokes = RenderOf(AnnotationsSource, source.Width, source.Height);
            double[] foreground = MeanOf(source, strokes, ForegroundColor), background = MeanOf(source, strokes, BackgroundColor);
            var mask = new Bitmap(source.Width, source.Height);
            for (int p = 0; p < mask.Data.Length; p += 4)
            {
                bool isForeground = Distance(source.Data, p, foreground) <= Distance(source.Data, p, background);
                mask.Data[p] = mask.Data[p + 1] = mask.Data[p + 2] = isForeground ? (byte)255 : (byte)0;
                mask.Data[p + 3] = 255;
            }
            return mask;
        }

        private static double[] MeanOf(Bitmap source, Bitmap strokes, Color color)
        {
            double[] sum = new double[3];
            int count = 0;
            for (int p = 0; p < strokes.Data.Length; p += 4)
            {
                if (strokes.Data[p + 3] == 0 || strokes.Data[p] != color.B || strokes.Data[p + 1] != color.G || strokes.Data[p + 2] != color.R) continue;
                for (int c = 0; c < 3; c++) sum[c] += source.Data[p + c];
                count++;
            }
            return count == 0 ? new[] { double.MaxValue / 4, double.MaxValue / 4, double.MaxValue / 4 } : new[] { sum[0] / count, sum[1] / count, sum[2] / count };
        }

        private static double Distance(byte[] data, int p, double[] mean)
        {
            double d0 = data[p] - mean[0], d1 = data[p + 1] - mean[1], d2 = data[p + 2] - mean[2];
            return d0 * d0 + d1 * d1 + d2 * d2;
        }
    }
}
