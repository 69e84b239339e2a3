// Replaces the Nokia Imaging SDK's BlendFunction (not served): how a layer is blended over the image.
namespace Nokia.Graphics.Imaging
{
    public enum BlendFunction
    {
        Normal,
        Overlay,
        Softlight,
        Hardlight,
        Difference
    }
}
