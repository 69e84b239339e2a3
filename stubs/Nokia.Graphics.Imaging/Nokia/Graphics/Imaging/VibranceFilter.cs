// Replaces the Nokia Imaging SDK's Nokia.Graphics.Imaging.VibranceFilter (not served): saturation raised by the level
// (0 none, 1 double), more for the dull colours than for the vivid ones.
namespace Nokia.Graphics.Imaging
{
    public sealed class VibranceFilter : FilterBase
    {
        public double Level { get; set; }

        internal override Bitmap Process(Bitmap image)
        {
            return PixelMath.Map(image, (r, g, b) =>
            {
                double hue, saturation;
                PixelMath.HueAndSaturation(r, g, b, out hue, out saturation);
                return PixelMath.Saturate(r, g, b, Level * (1 - saturation));
            });
        }
    }
}
