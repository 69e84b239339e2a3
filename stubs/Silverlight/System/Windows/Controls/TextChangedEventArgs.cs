// Stands in for the phone's System.Windows.Controls.TextChangedEventArgs (Silverlight).
namespace System.Windows.Controls
{
    public sealed class TextChangedEventArgs : RoutedEventArgs
    {
        public TextChangedEventArgs() { }
    }
}
