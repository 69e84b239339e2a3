// Stand-in for the phone's Windows.UI.Xaml.Media.Brush (Windows Runtime XAML).
namespace Windows.UI.Xaml.Media
{
    public class Brush : DependencyObject
    {
        public Brush()
        {
            Opacity = 1.0;
        }

        public double Opacity { get; set; }
    }
}
