// Stand-in for the phone's Windows.UI.Xaml.RoutedEventArgs (Windows Runtime XAML).
namespace Windows.UI.Xaml
{
    public class RoutedEventArgs
    {
        public object OriginalSource { get; set; }
    }
}
