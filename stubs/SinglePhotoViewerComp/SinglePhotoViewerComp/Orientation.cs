// Stands in for the phone's native single-photo viewer component: the screen orientation the image is shown in.
namespace SinglePhotoViewerComp
{
    public enum Orientation
    {
        None,
        Portrait,
        PortraitUp,
        PortraitFlipped,
        Landscape,
        LandscapeLeft,
        LandscapeRight
    }
}
