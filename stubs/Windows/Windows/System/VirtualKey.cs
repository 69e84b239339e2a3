// Stand-in for the phone's Windows.System.VirtualKey (Windows Runtime): the key codes the parts name.
namespace Windows.System
{
    public enum VirtualKey
    {
        None = 0,
        Back = 8,
        Enter = 13,
        Escape = 27,
        Space = 32,
        Left = 37,
        Up = 38,
        Right = 39,
        Down = 40,
        Add = 107,
        Subtract = 109
    }
}
