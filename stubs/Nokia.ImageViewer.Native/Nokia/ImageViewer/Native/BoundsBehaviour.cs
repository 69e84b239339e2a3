// Stands in for the phone's native image viewer component: how a pan behaves at the image's bounds.
namespace Nokia.ImageViewer.Native
{
    public enum BoundsBehaviour
    {
        DRAG_AND_OVERSHOOT_BOUNDS,
        DRAG_OVER_BOUNDS,
        STOP_AT_BOUNDS
    }
}
