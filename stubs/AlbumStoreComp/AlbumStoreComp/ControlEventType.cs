// Stand-in for the phone's native album renderer (AlbumStoreComp): the commands the control sends it.
namespace AlbumStoreComp
{
    public enum ControlEventType
    {
        FlickLeft,
        FlickRight,
        ScrollNext,
        ScrollPrevious,
        ScrollUp,
        ScrollDown,
        ZoomIn,
        ZoomOut,
        TV_USER_SCRUBBING
    }
}
