// Stands in for the phone's System.Windows.Input.ModifierKeys (Silverlight).
using System;

namespace System.Windows.Input
{
    [Flags]
    public enum ModifierKeys
    {
        None = 0,
        Alt = 1,
        Control = 2,
        Shift = 4,
        Windows = 8,
        Apple = 8
    }
}
