/*
 * Works out the device's physical screen size and scale factor once, in the static constructor,
 * and sorts the screen into one of five resolution families. Physical size comes from the
 * "PhysicalScreenResolution" device property when it is present and holds a Size. Otherwise it
 * comes from the runtime content size multiplied by the runtime's percentage scale. The Is*
 * properties compare ScaleFactor with a fixed ratio to within 0.01, CurrentResolution tests them
 * in a fixed order, and GetVirtualPageSize uses the 720p and 1080p tests to pick the logical page
 * length.
 */
using System;
using System.Linq;
using Microsoft.Phone.Controls;
using System.Windows;

namespace Drive.FrameworkExtensions
{
    public static class ScreenResolutionHelper
    {
        private const double LONGER_SIDE_PX = 800;
        /// <summary>
        /// Longer logical side for the 16:9 families (720p and 1080p), so a 480-wide page keeps
        /// that aspect ratio.
        /// </summary>
        private const double LONGER_SIDE_720p_PX = 853; // 853 * (9 / 16) = 480.1875
        private const double SHORTER_SIDE_PX = 480;

        /// <summary>
        /// Runs before any member is first read, so ScaleFactor and the physical sizes are already
        /// set when the Is* properties or GetVirtualPageSize use them.
        /// </summary>
        static ScreenResolutionHelper()
        {
            CalculatePhysicalSizes();
        }

        /// <summary>
        /// Gets the screen scale factor.
        /// </summary>
        public static double ScaleFactor { get; private set; }

        public static int PhysicalWidth { get; private set; }
        public static int PhysicalHeight { get; private set; }
        public static bool HasPhysicalScreenResolutionProperty { get; private set; }

        public static bool IsWvga
        {
            // Needs a content height of exactly 800 and a ScaleFactor below 1.01. Unlike the other
            // tests this one has no Math.Abs.
            get { return Application.Current.Host.Content.ActualHeight == LONGER_SIDE_PX && ScaleFactor - 1.0 < 0.01; }
        }

        public static bool IsWxga
        {
            // 768 physical pixels across divided by 480 logical pixels gives 1.6.
            get { return Math.Abs(ScaleFactor - 1.6) < 0.01; }
        }

        public static bool Is720p
        {
            // 720 / 480 = 1.5.
            get { return Math.Abs(ScaleFactor - 1.5) < 0.01; }
        }

        public static bool Is1080p
        {
            // 1080 / 480 = 2.25.
            get { return Math.Abs(ScaleFactor - 2.25) < 0.01; }
        }

        public static bool IsQHD
        {
            // 540 / 480 = 1.125.
            get { return Math.Abs(ScaleFactor - 1.125) < 0.01; }
        }

        public static ScreenResolution CurrentResolution
        {
            get
            {
                // The first match wins. A ScaleFactor that fits none of the five tests, such as
                // 1.0 with a content height other than 800, throws.
                if (IsWvga)
                {
                    return ScreenResolution.WVGA;
                }
                if (IsWxga)
                {
                    return ScreenResolution.WXGA;
                }
                if (Is720p)
                {
                    return ScreenResolution.HD720p;
                }
                if (Is1080p)
                {
                    return ScreenResolution.HD1080p;
                }
                if (IsQHD)
                {
                    return ScreenResolution.QHD;
                }
                throw new InvalidOperationException("Unknown resolution");
            }
        }

        public static Size GetVirtualPageSize(bool isLandscape)
        {
            // For example, 1080p in landscape gives 853 x 480, while WVGA in portrait gives 480 x
            // 800.
            var longerSide = (Is720p || Is1080p) ? LONGER_SIDE_720p_PX : LONGER_SIDE_PX;

            return new Size
            {
                Width = isLandscape ? longerSide : SHORTER_SIDE_PX,
                Height = isLandscape ? SHORTER_SIDE_PX : longerSide,
            };
        }

        public static Size GetVirtualPageSize(PageOrientation orientation)
        {
            // Reduces the orientation to a landscape flag and hands it to the bool overload.
            var isLandscape = orientation.IsLandscape();

            return GetVirtualPageSize(isLandscape);
        }

        private static void CalculatePhysicalSizes()
        {
            object physicalScreenResolution;
            // The property must both exist and be a Size; in any other case control falls through
            // to the runtime calculation.
            if (Microsoft.Phone.Info.DeviceExtendedProperties.TryGetValue("PhysicalScreenResolution", out physicalScreenResolution) && physicalScreenResolution is Size)
            {
                // Use undocumented property. This property may be removed in future WP OS version so the code execution must not depend on the it.
                var resolution = (Size)physicalScreenResolution;
                PhysicalWidth = (int)resolution.Width;
                PhysicalHeight = (int)resolution.Height;
                // Physical width divided by the 480-pixel logical width, e.g. 720 wide gives 1.5.
                ScaleFactor = PhysicalWidth / (float)480;
                // Only this branch sets the flag; the runtime path leaves it at its default of
                // false.
                HasPhysicalScreenResolutionProperty = true;
                return;
            }

            // Calculate from WinPhone runtime 
            int scalePercentage = Application.Current.Host.Content.ScaleFactor;
            // The runtime reports the scale as a percentage, e.g. 150 becomes 1.5, and 480 logical
            // pixels then round to 720 physical pixels.
            var scaleFactor = scalePercentage / 100.0;
            PhysicalWidth = (int)Math.Round(Application.Current.Host.Content.ActualWidth * scaleFactor);
            PhysicalHeight = (int)Math.Round(Application.Current.Host.Content.ActualHeight * scaleFactor);
            ScaleFactor = scaleFactor;
        }
    }
}
