// Stands in for the phone's System.Windows.RoutedEventHandler (Silverlight).
namespace System.Windows
{
    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);
}
