// Stand-in for the phone's Windows.UI.Xaml.Media.SolidColorBrush (Windows Runtime XAML).
using Windows.UI;

namespace Windows.UI.Xaml.Media
{
    public sealed class SolidColorBrush : Brush
    {
        public SolidColorBrush()
        {
        }

        public SolidColorBrush(Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }
    }
}
