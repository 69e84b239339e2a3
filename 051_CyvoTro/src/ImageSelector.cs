/*
 * Maps each color choice to the file name of a pin image. One method serves list icons and the
 * other serves map pins. The two switch on the same enum members, so any new color needs a case in
 * both.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;


namespace CyvoTro
{
    public static class ImageSelector
    {
        /// <summary>
        /// DEFAULT and any value without its own case get the grey icon file.
        /// </summary>
        public static string ImageNameForColorType(Constants.ColorType type)
        {

            switch (type)
            {
                case Constants.ColorType.DARK_MEGENTA:
                    return "icon_pin_dark_megenta.png";

                case Constants.ColorType.PURPLE:
                    return "icon_pin_purple.png";

                case Constants.ColorType.DARK_ORANGE:
                    return "icon_pin_dark_orange.png";

                case Constants.ColorType.DARK_RED:
                    return "icon_pin_dark_red.png";

                case Constants.ColorType.GREEN:
                    return "icon_pin_green.png";

                default:
                    return "icon_pin_grey.png";

            }

        }


        /// <summary>
        /// The fallback returns the same grey icon_ file name as ImageNameForColorType, not a map_
        /// name, so both methods share one grey image.
        /// </summary>
        public static string MapImageNameForColorType(Constants.ColorType colorType)
        {

            switch (colorType)
            {
                case Constants.ColorType.DARK_MEGENTA:
                    return "map_pin_dark_megenta.png";

                case Constants.ColorType.PURPLE:
                    return "map_pin_purple.png";

                case Constants.ColorType.DARK_ORANGE:
                    return "map_pin_dark_orange.png";

                case Constants.ColorType.DARK_RED:
                    return "map_pin_dark_red.png";

                case Constants.ColorType.GREEN:
                    return "map_pin_green.png";

                default:
                    return "icon_pin_grey.png";

            }
        }
 
    }
}
