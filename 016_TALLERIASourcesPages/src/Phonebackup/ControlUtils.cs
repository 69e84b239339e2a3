namespace Phonebackup
{
    using System;
    using System.Windows.Controls;
    using System.Windows.Media.Imaging;

    public static class ControlUtils
    {
        /// <summary>Shows the app package's image at the path in the Image control.</summary>
        public static void setImage(Image a_Image, string a_Path)
        {
            a_Image.Source = new BitmapImage(new Uri(a_Path, UriKind.Relative));
        }
    }
}
