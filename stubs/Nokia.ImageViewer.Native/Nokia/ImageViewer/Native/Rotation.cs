// Stands in for the phone's native image viewer component: the screen rotation the image is shown in.
namespace Nokia.ImageViewer.Native
{
    public enum Rotation
    {
        PORTRAIT,
        LANDSCAPE,
        LANDSCAPE_FLIPPED
    }
}
