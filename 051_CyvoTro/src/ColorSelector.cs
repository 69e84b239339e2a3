/*
 * Maps the app's color choices and small integer indexes to fixed opaque colors, and supplies two
 * fixed colors for default and selected states. The methods share no state and can be called in
 * any order.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;


namespace CyvoTro
{
    public static class ColorSelector
    {
 
 
        /// <summary>
        /// DEFAULT and any value without its own case fall through to the same green that GREEN
        /// returns.
        /// </summary>
        public static System.Windows.Media.Color ColorForType(Constants.ColorType type)
        {

            switch (type)
            {
                case Constants.ColorType.DARK_MEGENTA:
                    return Color.FromArgb(255, 250, 0, 161);

                case Constants.ColorType.PURPLE:
                    return Color.FromArgb(255, 83, 108, 244);

                case Constants.ColorType.DARK_ORANGE:
                    return Color.FromArgb(255, 255, 114, 0);

                case Constants.ColorType.DARK_RED:
                    return Color.FromArgb(255, 179, 10, 60);

                case Constants.ColorType.GREEN:
                    return Color.FromArgb(255, 71, 141, 0);
                default:
                    return Color.FromArgb(255, 71, 141, 0);

            }
        }


        /// <summary>
        /// Indexes 0 to 4 each get their own color; a negative index or one above 4 returns the
        /// same green as index 3. Indexes 0 and 2 use slightly different shades from PURPLE and
        /// DARK_RED in ColorForType, so changing the palette means editing both methods.
        /// </summary>
        public static System.Windows.Media.Color ColorForIndex(int index)
        {

            switch (index)
            {
                 

                case 0:
                    return Color.FromArgb(255, 74, 97, 218);

                case 1:
                    return Color.FromArgb(255, 255, 114, 0);

                case 2:
                    return Color.FromArgb(255, 164, 9, 55);

                case 3:
                    return Color.FromArgb(255, 71, 141, 0);

                case 4:
                    return Color.FromArgb(255, 250, 0, 161);
                default:
                    return Color.FromArgb(255, 71, 141, 0);

            }
        }


        /// <summary>
        /// Alpha 255 makes both state colors fully opaque, like every color in this class.
        /// </summary>
        public static System.Windows.Media.Color GetDefaultStateColor()
        {
            return Color.FromArgb(255, 0, 191, 255); ;
        }


        public static System.Windows.Media.Color GetSelectedTextColor()
        {
            return Color.FromArgb(255, 0, 0, 0); ;
        }

    }
}
