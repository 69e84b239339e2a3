// Stand-in for the phone's Windows.UI.Xaml.Controls.Control (Windows Runtime XAML).
using Windows.UI.Xaml.Media;

namespace Windows.UI.Xaml.Controls
{
    public class Control : FrameworkElement
    {
        public Control()
        {
            IsEnabled = true;
            FontSize = 15;
        }

        public bool IsEnabled { get; set; }
        public double FontSize { get; set; }
        public Brush Foreground { get; set; }
        public Brush Background { get; set; }
        public Thickness Padding { get; set; }
    }
}
