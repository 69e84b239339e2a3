// Stand-in for the phone's Windows.UI.Xaml.GridUnitType (Windows Runtime XAML).
namespace Windows.UI.Xaml
{
    public enum GridUnitType
    {
        Auto = 0,
        Pixel = 1,
        Star = 2
    }
}
