using System.Windows;
using Microsoft.Phone.Controls;
using Nokia.MobileDevices.Ymtf.FrameworkElements;
using nokia.test.applicationtestlib.Enums;

namespace Nokia.MobileDevices.Ymtf.Recorder
{
    /// <summary>
    /// What the recorder reads from the app: its root visual, the page the root frame shows, the page's
    /// name and orientation, and points relative to an element.
    /// </summary>
    public static class RecorderHelper
    {
        public static UIElement GetRootElement()
        {
            return Application.Current.RootVisual;
        }

        public static PageOrientation GetPageOrientationEnum()
        {
            return GetPage().Orientation;
        }

        /// <summary>
        /// Landscape counts as LandscapeLeft, and PortraitUp as Portrait.
        /// </summary>
        public static DeviceOrientationEnum GetPageOrientation(PhoneApplicationPage page)
        {
            switch (page.Orientation)
            {
                case PageOrientation.PortraitDown:
                    return DeviceOrientationEnum.PortraitDown;
                case PageOrientation.Landscape:
                case PageOrientation.LandscapeLeft:
                    return DeviceOrientationEnum.LandscapeLeft;
                case PageOrientation.LandscapeRight:
                    return DeviceOrientationEnum.LandscapeRight;
                default:
                    return DeviceOrientationEnum.Portrait;
            }
        }

        /// <summary>
        /// The name of the page that the root frame shows.
        /// </summary>
        public static string GetPageName()
        {
            return PageInfo.GetPageName(GetPage());
        }

        /// <summary>
        /// The point, given in the root's coordinates, relative to the element's top left corner.
        /// </summary>
        public static Point GetInternalPositionOfPointInElement(Point point, UIElement element)
        {
            Point origin = element.TransformToVisual(GetRootElement()).Transform(new Point());
            return new Point(point.X - origin.X, point.Y - origin.Y);
        }

        private static PhoneApplicationPage GetPage()
        {
            return ((PhoneApplicationFrame)GetRootElement()).Content as PhoneApplicationPage;
        }
    }
}
