// Stand-in for the phone's Windows.UI.Xaml.Input.PointerEventHandler (Windows Runtime XAML).
namespace Windows.UI.Xaml.Input
{
    public delegate void PointerEventHandler(object sender, PointerRoutedEventArgs e);
}
