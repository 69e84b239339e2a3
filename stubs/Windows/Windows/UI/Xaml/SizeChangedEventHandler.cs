// Stand-in for the phone's Windows.UI.Xaml.SizeChangedEventHandler (Windows Runtime XAML).
namespace Windows.UI.Xaml
{
    public delegate void SizeChangedEventHandler(object sender, SizeChangedEventArgs e);
}
