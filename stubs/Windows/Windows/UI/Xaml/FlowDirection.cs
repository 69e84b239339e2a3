// Stand-in for the phone's Windows.UI.Xaml.FlowDirection (Windows Runtime XAML).
namespace Windows.UI.Xaml
{
    public enum FlowDirection
    {
        LeftToRight = 0,
        RightToLeft = 1
    }
}
