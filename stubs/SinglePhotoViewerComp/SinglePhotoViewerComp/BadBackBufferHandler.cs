// Stands in for the phone's native single-photo viewer component: told when the drawing surface is lost.
namespace SinglePhotoViewerComp
{
    public delegate void BadBackBufferHandler(object sender);
}
