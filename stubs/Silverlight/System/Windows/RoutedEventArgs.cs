// Stands in for the phone's System.Windows.RoutedEventArgs (Silverlight).
namespace System.Windows
{
    public class RoutedEventArgs : EventArgs
    {
        public RoutedEventArgs() { }

        public object OriginalSource { get; set; }
    }
}
