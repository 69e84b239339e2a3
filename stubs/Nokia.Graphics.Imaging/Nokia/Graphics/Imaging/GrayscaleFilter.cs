// Replaces the Nokia Imaging SDK's Nokia.Graphics.Imaging.GrayscaleFilter (not served): grey from the weighted red,
// green and blue (and yellow: the part of red and green above blue), over the sum of the three colour weights.
using System;

namespace Nokia.Graphics.Imaging
{
    public sealed class GrayscaleFilter : FilterBase
    {
        private readonly double _red, _green, _blue, _yellow;

        public GrayscaleFilter(double red, double green, double blue)
            : this(red, green, blue, 0)
        {
        }

        public GrayscaleFilter(double red, double green, double blue, double yellow)
        {
            _red = red;
            _green = green;
            _blue = blue;
            _yellow = yellow;
        }

        internal override Bitmap Process(Bitmap image)
        {
            double total = _red + _green + _blue;
            if (total <= 0) total = 1;
            return PixelMath.Map(image, (r, g, b) =>
            {
                double gray = (_red * r + _green * g + _blue * b + _yellow * Math.Max(0, Math.Min(r, g) - b)) / total;
                return Tuple.Create(gray, gray, gray);
            });
        }
    }
}
