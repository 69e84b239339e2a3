// Stand-in for the phone's Windows.UI.Xaml.Media.ImageSource (Windows Runtime XAML).
namespace Windows.UI.Xaml.Media
{
    public class ImageSource : DependencyObject
    {
    }
}
