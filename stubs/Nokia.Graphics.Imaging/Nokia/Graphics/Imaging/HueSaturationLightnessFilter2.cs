// Replaces the photo editor's HueSaturationLightnessFilter2 (not served): saturation and lightness changed by hue. Each
// curve gives, at the pixel's hue (0-255 for 0-360 degrees), a change from -100 (grey, black) to 100 (double, white).
using System;

namespace Nokia.Graphics.Imaging
{
    public sealed class HueSaturationLightnessFilter2 : FilterBase
    {
        public Curve Saturation { get; set; }

        public Curve Lightness { get; set; }

        internal override Bitmap Process(Bitmap image)
        {
            double[] saturation = (Saturation ?? new Curve(CurveInterpolation.Linear, new[] { new Windows.Foundation.Point(0, 0) })).Table();
            double[] lightness = (Lightness ?? new Curve(CurveInterpolation.Linear, new[] { new Windows.Foundation.Point(0, 0) })).Table();
            return PixelMath.Map(image, (r, g, b) =>
            {
                double hue, sat;
                PixelMath.HueAndSaturation(r, g, b, out hue, out sat);
                int index = Math.Min(255, (int)(hue * 256 / 360));
                Tuple<double, double, double> c = PixelMath.Saturate(r, g, b, saturation[index] / 100 * Math.Min(1, sat * 4));
                double light = lightness[index] / 100 * Math.Min(1, sat * 4);
                Func<double, double> lighten = v => light >= 0 ? v + (255 - v) * light : v * (1 + light);
                return Tuple.Create(lighten(c.Item1), lighten(c.Item2), lighten(c.Item3));
            });
        }
    }
}
