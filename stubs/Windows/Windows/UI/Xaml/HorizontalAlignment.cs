// Stand-in for the phone's Windows.UI.Xaml.HorizontalAlignment (Windows Runtime XAML).
namespace Windows.UI.Xaml
{
    public enum HorizontalAlignment
    {
        Left = 0,
        Center = 1,
        Right = 2,
        Stretch = 3
    }
}
