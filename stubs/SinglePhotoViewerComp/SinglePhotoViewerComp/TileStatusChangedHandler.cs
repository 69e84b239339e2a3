// Stands in for the phone's native single-photo viewer component: told the tiles' load state.
namespace SinglePhotoViewerComp
{
    public delegate void TileStatusChangedHandler(object sender, TileStatus status);
}
