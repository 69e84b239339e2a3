// Replaces the Nokia Imaging SDK's Nokia.Graphics.Imaging.InlineBlendFilter (not served): the image as the filters have
// made it, blended as a layer over the image that the source filter kept, mixed in by the factor.
namespace Nokia.Graphics.Imaging
{
    public sealed class InlineBlendFilter : FilterBase
    {
        private readonly InlineSourceFilter _source;
        private readonly BlendFunction _blendFunction;
        private readonly double _factor;

        public InlineBlendFilter(InlineSourceFilter source, BlendFunction blendFunction, double factor)
        {
            _source = source;
            _blendFunction = blendFunction;
            _factor = factor;
        }

        internal override Bitmap Process(Bitmap image)
        {
            Bitmap background = _source.Captured ?? image;
            return PixelMath.Blend(PixelMath.Stretch(background, image.Width, image.Height), image, _blendFunction, _factor, null);
        }
    }
}
