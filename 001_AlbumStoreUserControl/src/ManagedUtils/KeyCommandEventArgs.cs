using System;
using Windows.System;

namespace ManagedUtils
{
    /// <summary>
    /// A key that the control is to act on (HandleKeyCommand), from the control's own key events or from a
    /// container that takes the keys itself.
    /// </summary>
    public class KeyCommandEventArgs : EventArgs
    {
        public KeyCommandEventArgs(VirtualKey key)
        {
            Key = key;
        }

        public VirtualKey Key { get; private set; }
    }
}
