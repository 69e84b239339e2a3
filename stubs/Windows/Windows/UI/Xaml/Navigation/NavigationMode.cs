// Stand-in for the phone's Windows.UI.Xaml.Navigation.NavigationMode (Windows Runtime XAML); present so the
// parts' using directive for this namespace resolves.
namespace Windows.UI.Xaml.Navigation
{
    public enum NavigationMode
    {
        New = 0,
        Back = 1,
        Forward = 2,
        Refresh = 3
    }
}
