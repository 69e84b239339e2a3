// Stands in for the phone's native single-photo viewer component: told the region of interest after it changes.
namespace SinglePhotoViewerComp
{
    public delegate void ROIChangedHandler(object sender, RegionOfInterestPRT roi);
}
