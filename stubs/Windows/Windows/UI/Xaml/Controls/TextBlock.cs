// Stand-in for the phone's Windows.UI.Xaml.Controls.TextBlock (Windows Runtime XAML).
using Windows.UI.Xaml.Media;

namespace Windows.UI.Xaml.Controls
{
    public sealed class TextBlock : FrameworkElement
    {
        public TextBlock()
        {
            Text = string.Empty;
            FontSize = 15;
        }

        public string Text { get; set; }
        public double FontSize { get; set; }
        public Brush Foreground { get; set; }
        public Thickness Padding { get; set; }
    }
}
