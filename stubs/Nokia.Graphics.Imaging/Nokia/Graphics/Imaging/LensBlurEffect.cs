// Replaces the Nokia Imaging SDK's Nokia.Graphics.Imaging.LensBlurEffect (not served): the source blurred by the
// kernel's radius; where a kernel map is given, its white parts (the focus area) stay sharp.
using Windows.Foundation;

namespace Nokia.Graphics.Imaging
{
    public sealed class LensBlurEffect : ImageProviderBase
    {
        private readonly IImageProvider _source;
        private readonly LensBlurPredefinedKernel _kernel;

        public LensBlurEffect(IImageProvider source, LensBlurPredefinedKernel kernel)
        {
            _source = source;
            _kernel = kernel;
        }

        /// <summary>The resolution the blur would be rendered at on the phone; the result here is at full resolution.</summary>
        public double Quality { get; set; }

        public IImageProvider KernelMap { get; set; }

        public FocusAreaEdgeHandling FocusAreaEdgeHandling { get; set; }

        internal override Size ImageSize { get { return ((ImageProviderBase)_source).ImageSize; } }

        internal override Bitmap Render()
        {
            Bitmap source = RenderOf(_source);
            Bitmap blurred = PixelMath.Blur(source, (int)_kernel.Size);
            if (KernelMap == null) return blurred;
            return PixelMath.Blend(blurred, source, BlendFunction.Normal, 1, RenderOf(KernelMap));
        }
    }
}
