// Stand-in for the phone's Windows.UI.Xaml.SizeChangedEventArgs (Windows Runtime XAML).
using Windows.Foundation;

namespace Windows.UI.Xaml
{
    public sealed class SizeChangedEventArgs : RoutedEventArgs
    {
        internal SizeChangedEventArgs(Size previousSize, Size newSize)
        {
            PreviousSize = previousSize;
            NewSize = newSize;
        }

        public Size PreviousSize { get; private set; }
        public Size NewSize { get; private set; }
    }
}
