// Stands in for the phone's native single-photo viewer component: the predefined sharpening levels of a save.
namespace SinglePhotoViewerComp
{
    public enum SaveSharpness
    {
        LEVEL_NONE,
        LEVEL_1,
        LEVEL_2,
        LEVEL_3,
        LEVEL_4,
        LEVEL_5,
        LEVEL_6,
        LEVEL_7
    }
}
