/*
 * Declares a button control built on SimpleImageButton that adds four styling values: an image for
 * the pressed state, default and pressed background brushes, and a Stretch mode. Each value is a
 * dependency property, so it can be set from XAML or bound, and the constructor points style
 * lookup at this type.
 */
using System.Windows;
using System.Windows.Media;

namespace Drive.Controls
{
    public class ImageButton : SimpleImageButton
    {
        /// <summary>
        /// Each property here is registered with null metadata. It therefore has no default beyond
        /// its type's own and no change callback, and setting it only stores the value for bindings
        /// such as the control template to read.
        /// </summary>
        public static readonly DependencyProperty PressedImageSourceProperty =
            DependencyProperty.Register("PressedImageSource",
            typeof(ImageSource), typeof(ImageButton), null);

        public static readonly DependencyProperty DefaultBackgroundProperty =
            DependencyProperty.Register("DefaultBackground",
            typeof(SolidColorBrush), typeof(ImageButton), null);

        public static readonly DependencyProperty PressedBackgroundProperty =
            DependencyProperty.Register("PressedBackground",
            typeof(SolidColorBrush), typeof(ImageButton), null);

        public static readonly DependencyProperty StretchProperty =
            DependencyProperty.Register("Stretch",
            typeof(Stretch), typeof(ImageButton), null);

        public ImageSource PressedImageSource
        {
            get { return (ImageSource)GetValue(PressedImageSourceProperty); }
            set { SetValue(PressedImageSourceProperty, value); }
        }

        public SolidColorBrush DefaultBackground
        {
            get { return (SolidColorBrush)GetValue(DefaultBackgroundProperty); }
            set { SetValue(DefaultBackgroundProperty, value); }
        }

        public SolidColorBrush PressedBackground
        {
            get { return (SolidColorBrush)GetValue(PressedBackgroundProperty); }
            set { SetValue(PressedBackgroundProperty, value); }
        }

        public Stretch Stretch
        {
            get { return (Stretch)GetValue(StretchProperty); }
            set { SetValue(StretchProperty, value); }
        }

        public ImageButton()
        {
            // Makes the framework pick the default style keyed to ImageButton, which supplies this
            // control's template.
            DefaultStyleKey = typeof(ImageButton);
        }
    }
}
