// Stand-in for the phone's Windows.UI.Xaml.Media.Imaging.BitmapSource (Windows Runtime XAML).
namespace Windows.UI.Xaml.Media.Imaging
{
    public class BitmapSource : ImageSource
    {
        public int PixelWidth { get; protected set; }
        public int PixelHeight { get; protected set; }
    }
}
