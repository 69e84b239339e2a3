// Stand-in for the phone's Windows.UI.Xaml.Media.Animation.DoubleAnimation (Windows Runtime XAML).
namespace Windows.UI.Xaml.Media.Animation
{
    public sealed class DoubleAnimation : Timeline
    {
        public double? From { get; set; }
        public double? To { get; set; }
    }
}
