// Stand-in for the phone's Windows.UI.Xaml.Input.KeyEventHandler (Windows Runtime XAML).
namespace Windows.UI.Xaml.Input
{
    public delegate void KeyEventHandler(object sender, KeyRoutedEventArgs e);
}
