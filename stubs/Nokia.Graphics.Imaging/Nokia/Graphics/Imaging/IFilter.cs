// Replaces the Nokia Imaging SDK's Nokia.Graphics.Imaging.IFilter (not served): one step of a filter effect.
using Windows.Foundation;

namespace Nokia.Graphics.Imaging
{
    public interface IFilter
    {
        IAsyncAction PrepareAsync();

        /// <summary>Changes the image that the filter effect is rendering.</summary>
        void Apply(IFilterEffect filterEffect);

        bool Lock(RenderRequest renderRequest);
    }
}
