// Stands in for the phone's System.Windows.Media.ImageBrush (Silverlight).
namespace System.Windows.Media
{
    public sealed class ImageBrush : TileBrush
    {
        public static readonly DependencyProperty ImageSourceProperty = DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(ImageBrush), new PropertyMetadata(null));

        public ImageSource ImageSource { get { return (ImageSource)GetValue(ImageSourceProperty); } set { SetValue(ImageSourceProperty, value); } }

        public event EventHandler<ExceptionRoutedEventArgs> ImageFailed;
        public event EventHandler<RoutedEventArgs> ImageOpened;

        internal void RaiseImageOpened() { if (ImageOpened != null) ImageOpened(this, new RoutedEventArgs()); }
        internal void RaiseImageFailed(Exception e) { if (ImageFailed != null) ImageFailed(this, new ExceptionRoutedEventArgs(e)); }
    }
}
