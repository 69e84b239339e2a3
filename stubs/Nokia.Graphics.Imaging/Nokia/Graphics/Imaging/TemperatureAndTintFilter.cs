// Replaces the Nokia Imaging SDK's Nokia.Graphics.Imaging.TemperatureAndTintFilter (not served): a warmer (positive
// temperature: more red, less blue) or cooler picture, and a tint towards magenta (positive) or green; -1 to 1.
using System;

namespace Nokia.Graphics.Imaging
{
    public sealed class TemperatureAndTintFilter : FilterBase
    {
        private const double Strength = 64;

        public TemperatureAndTintFilter(double temperature, double tint)
        {
            Temperature = temperature;
            Tint = tint;
        }

        public double Temperature { get; set; }

        public double Tint { get; set; }

        internal override Bitmap Process(Bitmap image)
        {
            double warm = Temperature * Strength, tint = Tint * Strength;
            return PixelMath.Map(image, (r, g, b) => Tuple.Create(r + warm + tint / 2, g - tint, b - warm + tint / 2));
        }
    }
}
