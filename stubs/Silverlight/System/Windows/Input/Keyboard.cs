// Stands in for the phone's System.Windows.Input.Keyboard (Silverlight): the phone has no hardware keyboard, so no
// modifier key is ever down.
namespace System.Windows.Input
{
    public static class Keyboard
    {
        public static ModifierKeys Modifiers { get { return ModifierKeys.None; } }
    }
}
