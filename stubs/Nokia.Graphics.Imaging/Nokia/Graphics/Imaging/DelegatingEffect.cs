// Replaces the Nokia Imaging SDK's Nokia.Graphics.Imaging.DelegatingEffect (not served): the source's image through a
// custom effect.
using Windows.Foundation;

namespace Nokia.Graphics.Imaging
{
    public sealed class DelegatingEffect : ImageProviderBase
    {
        private readonly IImageProvider _source;
        private readonly ICustomEffect _effect;

        public DelegatingEffect(IImageProvider source, ICustomEffect effect)
        {
            _source = source;
            _effect = effect;
        }

        internal override Size ImageSize { get { return ((ImageProviderBase)_source).ImageSize; } }

        internal override Bitmap Render()
        {
            Bitmap source = RenderOf(_source);
            var target = new Bitmap(source.Width, source.Height, source.ColorMode);
            _effect.Process(source.Data, target.Data, source.Width, source.Height);
            return target;
        }
    }
}
