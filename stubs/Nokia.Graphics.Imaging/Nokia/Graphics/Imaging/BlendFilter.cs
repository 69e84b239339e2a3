// Replaces the Nokia Imaging SDK's Nokia.Graphics.Imaging.BlendFilter (not served): the foreground image blended over
// the image by the function; the factor (0 the image only, 1 the blend only) and the mask (white shows the blend) mix it in.
namespace Nokia.Graphics.Imaging
{
    public class BlendFilter : FilterBase
    {
        private readonly IImageProvider _foreground;

        public BlendFilter(IImageProvider foreground, BlendFunction blendFunction, double globalAlpha)
            : this(foreground, null, blendFunction, globalAlpha)
        {
        }

        public BlendFilter(IImageProvider foreground, IImageProvider maskSource, BlendFunction blendFunction, double globalAlpha)
        {
            _foreground = foreground;
            MaskSource = maskSource;
            BlendFunction = blendFunction;
            GlobalAlpha = globalAlpha;
        }

        public IImageProvider MaskSource { get; set; }

        public BlendFunction BlendFunction { get; set; }

        public double GlobalAlpha { get; set; }

        internal override Bitmap Process(Bitmap image)
        {
            Bitmap mask = MaskSource == null ? null : ImageProviderBase.RenderOf(MaskSource);
            return PixelMath.Blend(image, ImageProviderBase.RenderOf(_foreground), BlendFunction, GlobalAlpha, mask);
        }
    }
}
