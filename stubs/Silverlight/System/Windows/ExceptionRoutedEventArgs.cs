// Stands in for the phone's System.Windows.ExceptionRoutedEventArgs (Silverlight).
namespace System.Windows
{
    public class ExceptionRoutedEventArgs : RoutedEventArgs
    {
        public ExceptionRoutedEventArgs() { }

        public ExceptionRoutedEventArgs(Exception errorException) { ErrorException = errorException; }

        public Exception ErrorException { get; private set; }
    }
}
