// Stand-in for the phone's Windows.UI.Xaml.VerticalAlignment (Windows Runtime XAML).
namespace Windows.UI.Xaml
{
    public enum VerticalAlignment
    {
        Top = 0,
        Center = 1,
        Bottom = 2,
        Stretch = 3
    }
}
