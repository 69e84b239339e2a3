// Stand-in for the phone's Windows.UI.Xaml.Visibility (Windows Runtime XAML).
namespace Windows.UI.Xaml
{
    public enum Visibility
    {
        Visible = 0,
        Collapsed = 1
    }
}
