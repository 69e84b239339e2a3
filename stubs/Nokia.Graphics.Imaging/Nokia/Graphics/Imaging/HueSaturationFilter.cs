// Replaces the Nokia Imaging SDK's Nokia.Graphics.Imaging.HueSaturationFilter (not served): saturation changed by
// the amount (-1 grey, 0 none, 1 double).
namespace Nokia.Graphics.Imaging
{
    public sealed class HueSaturationFilter : FilterBase
    {
        public double Saturation { get; set; }

        internal override Bitmap Process(Bitmap image)
        {
            return PixelMath.Map(image, (r, g, b) => PixelMath.Saturate(r, g, b, Saturation));
        }
    }
}
