// Stands in for the phone's System.Windows.Controls.Image (Silverlight): its Source and Stretch; nothing is drawn.
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace System.Windows.Controls
{
    public sealed class Image : FrameworkElement
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(ImageSource), typeof(Image), new PropertyMetadata(null, OnSourcePropertyChanged));
        public static readonly DependencyProperty StretchProperty = DependencyProperty.Register("Stretch", typeof(Stretch), typeof(Image), new PropertyMetadata(Stretch.Uniform));

        public Image() { }

        public ImageSource Source { get { return (ImageSource)GetValue(SourceProperty); } set { SetValue(SourceProperty, value); } }
        public Stretch Stretch { get { return (Stretch)GetValue(StretchProperty); } set { SetValue(StretchProperty, value); } }

        public event System.EventHandler<ExceptionRoutedEventArgs> ImageFailed;
        public event System.EventHandler<RoutedEventArgs> ImageOpened;

        private static void OnSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Image image = (Image)d;
            BitmapSource bitmap = e.NewValue as BitmapSource;
            if (bitmap != null && bitmap.PixelWidth > 0 && image.ImageOpened != null) image.ImageOpened(image, new RoutedEventArgs { OriginalSource = image });
        }
    }
}
