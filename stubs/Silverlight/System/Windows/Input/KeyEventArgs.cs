// Stands in for the phone's System.Windows.Input.KeyEventArgs (Silverlight).
namespace System.Windows.Input
{
    public sealed class KeyEventArgs : RoutedEventArgs
    {
        public KeyEventArgs(Key key) : this(key, 0) { }

        public KeyEventArgs(Key key, int platformKeyCode)
        {
            Key = key;
            PlatformKeyCode = platformKeyCode;
        }

        public Key Key { get; private set; }
        public int PlatformKeyCode { get; private set; }
        public bool Handled { get; set; }
    }
}
