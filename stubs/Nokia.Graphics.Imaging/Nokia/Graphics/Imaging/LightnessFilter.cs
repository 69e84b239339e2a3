// Replaces the Nokia Imaging SDK's Nokia.Graphics.Imaging.LightnessFilter (not served): the pixel's lightness through
// the curve, its colour kept.
using System;

namespace Nokia.Graphics.Imaging
{
    public sealed class LightnessFilter : FilterBase
    {
        private readonly Curve _curve;

        public LightnessFilter(Curve curve)
        {
            _curve = curve;
        }

        internal override Bitmap Process(Bitmap image)
        {
            double[] table = _curve.Table();
            return PixelMath.Map(image, (r, g, b) =>
            {
                double lightness = (Math.Max(r, Math.Max(g, b)) + Math.Min(r, Math.Min(g, b))) / 2, shift = table[(int)lightness] - lightness;
                return Tuple.Create(r + shift, g + shift, b + shift);
            });
        }
    }
}
