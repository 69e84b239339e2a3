// Stand-in for the phone's native album renderer (AlbumStoreComp): what its video player tells.
namespace AlbumStoreComp
{
    public enum MediaEventType
    {
        MediaBufferEventTypePlay,
        MediaBufferEventTypePause,
        MediaBufferEventTypeStop,
        MediaBufferEventTypeBuffer,
        MediaBufferEventTypeSlow,
        MediaBufferEventTypeNetwork,
        MediaBufferEventTypeReady,
        MediaBufferEventTypeError,
        VIDEO_PLAY_FIRSTFRAME,
        VIDEO_SCRUBBER_DRAGGING
    }
}
