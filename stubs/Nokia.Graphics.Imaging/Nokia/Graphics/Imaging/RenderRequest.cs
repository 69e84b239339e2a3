// Replaces the Nokia Imaging SDK's Nokia.Graphics.Imaging.RenderRequest (not served): the rendering a filter is locked to.
namespace Nokia.Graphics.Imaging
{
    public sealed class RenderRequest
    {
    }
}
