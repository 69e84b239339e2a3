// Replaces the Nokia Imaging SDK's Nokia.Graphics.Imaging.IFilterEffect (not served): the effect a filter is applied in.
namespace Nokia.Graphics.Imaging
{
    public interface IFilterEffect : IImageProvider
    {
    }
}
