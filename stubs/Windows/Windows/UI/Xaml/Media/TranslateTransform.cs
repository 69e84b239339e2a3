// Stand-in for the phone's Windows.UI.Xaml.Media.TranslateTransform (Windows Runtime XAML).
namespace Windows.UI.Xaml.Media
{
    public sealed class TranslateTransform : Transform
    {
        public double X { get; set; }
        public double Y { get; set; }
    }
}
