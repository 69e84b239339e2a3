// Stand-in for the phone's Windows.UI.Xaml.Controls.Image (Windows Runtime XAML).
using Windows.UI.Xaml.Media;

namespace Windows.UI.Xaml.Controls
{
    public sealed class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }
    }
}
