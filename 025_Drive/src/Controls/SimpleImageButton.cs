using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Drive.Controls.Interfaces;

namespace Drive.Controls
{
    /// <summary>
    /// A button that shows an image, with its day and night look.
    /// </summary>
    public class SimpleImageButton : Button, ISimpleImageButton
    {
        public static readonly DependencyProperty ImageSourceProperty =
            DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(SimpleImageButton), null);

        public static readonly DependencyProperty IsDayModeProperty =
            DependencyProperty.Register("IsDayMode", typeof(bool), typeof(SimpleImageButton), new PropertyMetadata(true));

        public ImageSource ImageSource
        {
            get { return (ImageSource)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }

        public bool IsDayMode
        {
            get { return (bool)GetValue(IsDayModeProperty); }
            set { SetValue(IsDayModeProperty, value); }
        }
    }
}
