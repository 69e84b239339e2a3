using System;
using System.Windows;
using Microsoft.Phone.Controls;

namespace Nokia.Beamer.Components.Device {
    /// <summary>
    /// Reads the live host content and root frame on every call, so values follow the current
    /// orientation; needs Application.Current and its host to exist.
    /// </summary>
    public static class Screen {
        /*
         * Returns current screen width position, taking into account current orientation.
         */

        public static double Width {
            get {
                return Screen.Size.Width;
            }
        }

        /*
        * Returns current screen height position, taking into account current orientation.
        */

        public static double Height {
            get {
                return Screen.Size.Height;
            }
        }

        /*
        * Gets current Display Size taking into account current orientation.
        */

        public static Size Size {
            get {
                double height = Application.Current.Host.Content.ActualHeight;
                double width = Application.Current.Host.Content.ActualWidth;

                // Host content reports portrait-oriented sizes, so width and height are swapped in
                // landscape. Example: 480x800 content gives Size(800, 480) in landscape.
                if (Screen.IsLandscape) {
                    height = Application.Current.Host.Content.ActualWidth;
                    width = Application.Current.Host.Content.ActualHeight;
                }

                return new Size (width, height);
            }
        }

        /*
        * Gets current Resolution.
        */

        public static Size DisplayResolution {
            // Only the WVGA branch also checks ActualHeight; any scale factor other than 160 that
            // fails it falls through to 1280x720. The returned sizes are long side first, whatever
            // the orientation.
            get {
                // WVGA resolution
                if (Application.Current.Host.Content.ActualHeight == 800.0
                    && Application.Current.Host.Content.ScaleFactor == 100) {
                    return new Size (800, 480);
                }
                // WXGA resolution
                else if (Application.Current.Host.Content.ScaleFactor == 160) {
                    return new Size (1280, 768);
                }
                // HD720p resolution
                else {
                    return new Size (1280, 720);
                }
            }
        }
        /*
        * Gets current Aspect Ratio.
        */

        public static AspectRatioEnum AspectRatio {
            // Scale factors 100 and 160 map to 15:9 and anything else to 16:9, so this must stay
            // in step with DisplayResolution. Example: 800/480 and 1280/768 both reduce to 15:9.
            get {
                // WVGA and WXGA resolution
                if ((Application.Current.Host.Content.ScaleFactor == 100) ||
                        (Application.Current.Host.Content.ScaleFactor == 160)) {
                    return AspectRatioEnum.AR_15_9;
                }
                // HD720p resolution
                else {
                    return AspectRatioEnum.AR_16_9;
                }
            }
        }

        /*
         * Gets the current PhonePage orientation, no matter the application 
         * or root visual. Useful for accessing orientation information that was 
         * never made available to client and control apps when they were initialized.
        */

        public static PageOrientation Orientation {
            get {
                // Defaults to the enum's zero value when there is no root visual or the root
                // visual is not a PhoneApplicationFrame; the cast yields null and the caught
                // NullReferenceException leaves the default in place.
                PageOrientation orientation = new PageOrientation ();
                try {
                    if (Application.Current.RootVisual != null) {
                        orientation = (Application.Current.RootVisual as PhoneApplicationFrame).Orientation;
                    }
                }
                catch (NullReferenceException) { //Ignore error
                }

                return orientation;
            }
        }

        public static bool IsLandscape {
            get {
                // Each comparison reads Orientation again, so one call may query the root frame up
                // to three times.
                return ((Orientation == PageOrientation.Landscape) ||
                            (Orientation == PageOrientation.LandscapeLeft) ||
                            (Orientation == PageOrientation.LandscapeRight));
            }
        }

        public static bool IsLandscapeLeft {
            get {
                return (Orientation == PageOrientation.LandscapeLeft);
            }
        }

        public static bool IsLandscapeRight {
            get {
                return (Orientation == PageOrientation.LandscapeRight);
            }
        }

        public static bool IsPortrait {
            get {
                return ((Orientation == PageOrientation.Portrait) ||
                            (Orientation == PageOrientation.PortraitUp) ||
                            (Orientation == PageOrientation.PortraitDown));
            }
        }

        public enum AspectRatioEnum {
            AR_15_9,
            AR_16_9
        }
    }
}
