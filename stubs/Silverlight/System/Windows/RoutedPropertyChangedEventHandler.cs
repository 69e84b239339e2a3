// Stands in for the phone's System.Windows.RoutedPropertyChangedEventHandler<T> (Silverlight).
namespace System.Windows
{
    public delegate void RoutedPropertyChangedEventHandler<T>(object sender, RoutedPropertyChangedEventArgs<T> e);
}
