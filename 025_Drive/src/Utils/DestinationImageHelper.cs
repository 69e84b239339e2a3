/*
 * Chooses the destination-marker image and its anchor point for the current screen resolution.
 * Both methods switch on the same value: WVGA and 1080p have their own entries, and every other
 * resolution falls back to the WXGA assets. This keeps each image paired with the anchor point
 * that matches its size.
 */
namespace Drive.Utils
{
    using Nokia.Maps;
    using Drive.FrameworkExtensions;

    public static class DestinationImageHelper
    {
         public static string GetDestinationImage()
        {
            switch (ScreenResolutionHelper.CurrentResolution)
            {
                case ScreenResolution.WVGA:
                    return "Assets/Images/map.destination.png";
                case ScreenResolution.HD1080p:
                    return "Assets/Images/map.destination_1080p.png";
                // Any resolution other than WVGA or 1080p, including values added later, gets the
                // WXGA image.
                default:
                    return "Assets/Images/map.destination_WXGA.png";
            }
        }

        public static Windows.Foundation.Point GetDestinationAnchorPoint()
        {
            System.Windows.Point anchorPoint;
            // The switch must keep the same cases as GetDestinationImage, otherwise an image would
            // be positioned with the anchor of another size.
            switch (ScreenResolutionHelper.CurrentResolution)
            {
                case ScreenResolution.WVGA:
                    anchorPoint = AppResources.Get<System.Windows.Point>("UI_DestinationIconAnchorPoint");
                    break;
                case ScreenResolution.HD1080p:
                    anchorPoint = AppResources.Get<System.Windows.Point>("UI_DestinationIconAnchorPoint_1080p");
                    break;
                default:
                    anchorPoint = AppResources.Get<System.Windows.Point>("UI_DestinationIconAnchorPoint_WXGA");
                    break;
            }
            // The resource stores a System.Windows.Point, but the map API takes
            // Windows.Foundation.Point, so only X and Y are copied across.
            return new Windows.Foundation.Point(anchorPoint.X, anchorPoint.Y);
        }
    }
}
