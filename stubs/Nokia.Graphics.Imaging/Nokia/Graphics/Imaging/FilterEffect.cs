// Replaces the Nokia Imaging SDK's Nokia.Graphics.Imaging.FilterEffect (not served): the source's image with the
// filters applied in order.
using System.Collections.Generic;
using Windows.Foundation;

namespace Nokia.Graphics.Imaging
{
    public class FilterEffect : ImageProviderBase, IFilterEffect
    {
        public FilterEffect(IImageProvider source)
        {
            Source = source;
            Filters = new IFilter[0];
        }

        public IImageProvider Source { get; set; }

        public IEnumerable<IFilter> Filters { get; set; }

        /// <summary>The image while the filters are applied to it.</summary>
        internal Bitmap Image { get; set; }

        internal override Size ImageSize { get { return ((ImageProviderBase)Source).ImageSize; } }

        internal override Bitmap Render()
        {
            lock (this)
            {
                Image = RenderOf(Source);
                foreach (IFilter filter in Filters)
                {
                    filter.Apply(this);
                }
                Bitmap result = Image;
                Image = null;
                return result;
            }
        }
    }
}
