// Stand-in for the phone's Windows.UI.Xaml.Input.KeyRoutedEventArgs (Windows Runtime XAML).
using Windows.System;

namespace Windows.UI.Xaml.Input
{
    public sealed class KeyRoutedEventArgs : RoutedEventArgs
    {
        public KeyRoutedEventArgs(VirtualKey key)
        {
            Key = key;
        }

        public VirtualKey Key { get; private set; }

        public bool Handled { get; set; }
    }
}
