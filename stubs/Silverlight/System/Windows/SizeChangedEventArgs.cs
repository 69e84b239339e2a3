// Stands in for the phone's System.Windows.SizeChangedEventArgs (Silverlight).
namespace System.Windows
{
    public sealed class SizeChangedEventArgs : RoutedEventArgs
    {
        public SizeChangedEventArgs(Size previousSize, Size newSize)
        {
            PreviousSize = previousSize;
            NewSize = newSize;
        }

        public Size PreviousSize { get; private set; }
        public Size NewSize { get; private set; }
    }
}
