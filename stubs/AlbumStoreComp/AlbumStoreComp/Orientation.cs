// Stand-in for the phone's native album renderer (AlbumStoreComp): the screen's orientation as it takes it.
namespace AlbumStoreComp
{
    public enum Orientation
    {
        Portrait,
        PortraitFlipped,
        Landscape,
        LandscapeFlipped
    }
}
