// Stands in for the phone's native single-photo viewer component: its count of live native objects (none here).
namespace SinglePhotoViewerComp
{
    public static class ObjectTracker
    {
        public static int getNoOfTrackedObjects()
        {
            return 0;
        }
    }
}
