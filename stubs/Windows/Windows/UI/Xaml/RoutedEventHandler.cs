// Stand-in for the phone's Windows.UI.Xaml.RoutedEventHandler (Windows Runtime XAML).
namespace Windows.UI.Xaml
{
    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);
}
