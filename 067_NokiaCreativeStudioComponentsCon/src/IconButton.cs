/*
 * A Button that adds an ImageSource dependency property, so the control's template or style can
 * show an image through binding.
 */
using System.Windows;
using System.Windows.Controls;


namespace Nokia.CreativeStudio.Components.Controls
{
    public class IconButton : Button
    {
        /// <summary>
        /// Registered with null metadata, so the default value is null and there is no change
        /// callback.
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty = DependencyProperty.Register("ImageSource",
            typeof(System.Windows.Media.Imaging.BitmapSource),
            typeof(IconButton),
            null);

        /// <summary>
        /// Goes through GetValue and SetValue, so values set by bindings and styles show up here.
        /// </summary>
        public System.Windows.Media.Imaging.BitmapSource ImageSource
        {
            get { return (System.Windows.Media.Imaging.BitmapSource)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }
    }
}
