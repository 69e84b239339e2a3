// Replaces the Nokia Imaging SDK's Nokia.Graphics.Imaging.InlineSourceFilter (not served): keeps the image as it is at
// its place in the filters, for an InlineBlendFilter further on.
namespace Nokia.Graphics.Imaging
{
    public sealed class InlineSourceFilter : FilterBase
    {
        internal Bitmap Captured { get; private set; }

        internal override Bitmap Process(Bitmap image)
        {
            Captured = image.Clone();
            return image;
        }
    }
}
