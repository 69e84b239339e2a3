// Stands in for the phone's native single-photo viewer component: the load state of the image's tiles.
namespace SinglePhotoViewerComp
{
    public enum TileStatus
    {
        NotLoaded,
        Loading,
        LoadingPreview,
        Idle,
        Corrupt
    }
}
