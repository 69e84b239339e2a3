// Replaces the Nokia Imaging SDK's Nokia.Graphics.Imaging.LensBlurPredefinedKernel (not served): a lens blur's kernel,
// its size the blur's radius in pixels.
namespace Nokia.Graphics.Imaging
{
    public sealed class LensBlurPredefinedKernel
    {
        public LensBlurPredefinedKernel(LensBlurPredefinedKernelShape shape, uint size)
        {
            Shape = shape;
            Size = size;
        }

        public LensBlurPredefinedKernelShape Shape { get; private set; }

        public uint Size { get; private set; }
    }
}
