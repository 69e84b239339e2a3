// Replaces the Nokia Imaging SDK's Nokia.Graphics.Imaging.BlurFilter (not served): a blur of the kernel's radius in pixels.
namespace Nokia.Graphics.Imaging
{
    public sealed class BlurFilter : FilterBase
    {
        private readonly int _kernelSize;

        public BlurFilter(int kernelSize)
        {
            _kernelSize = kernelSize;
        }

        internal override Bitmap Process(Bitmap image)
        {
            return PixelMath.Blur(image, _kernelSize);
        }
    }
}
