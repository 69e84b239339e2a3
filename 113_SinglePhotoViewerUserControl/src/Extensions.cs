/*
 * Maps a phone page orientation onto the viewer component's Orientation enum as an extension
 * method, so callers can write pageOrientation.SinglePhotoViewerCompOrientation().
 */
using Microsoft.Phone.Controls;
using SinglePhotoViewerComp;

namespace SinglePhotoViewerUserControl
{
    public static class Extensions
    {
        public static Orientation
            SinglePhotoViewerCompOrientation(this PageOrientation pageOrientation)
        {
            // Map between the the two.
            Orientation SPVOrientation = Orientation.None;
            // The switch matches exact enum values only, and each case maps to the same-named
            // value except PortraitDown, which becomes PortraitFlipped. A value that matches no
            // case keeps the initial None.
            switch (pageOrientation)
            {
                case PageOrientation.Landscape:
                    SPVOrientation = Orientation.Landscape;
                    break;
                case PageOrientation.LandscapeLeft:
                    SPVOrientation = Orientation.LandscapeLeft;
                    break;
                case PageOrientation.LandscapeRight:
                    SPVOrientation = Orientation.LandscapeRight;
                    break;
                case PageOrientation.PortraitDown:
                    SPVOrientation = Orientation.PortraitFlipped;
                    break;
                case PageOrientation.Portrait:
                    SPVOrientation = Orientation.Portrait;
                    break;
                case PageOrientation.PortraitUp:
                    SPVOrientation = Orientation.PortraitUp;
                    break;
                case PageOrientation.None:
                    SPVOrientation = Orientation.None;
                    break;
            }
            return SPVOrientation;
        }
    }
}
