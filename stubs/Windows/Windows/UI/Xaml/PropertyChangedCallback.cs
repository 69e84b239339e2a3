// Stand-in for the phone's Windows.UI.Xaml.PropertyChangedCallback (Windows Runtime XAML).
namespace Windows.UI.Xaml
{
    public delegate void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e);
}
