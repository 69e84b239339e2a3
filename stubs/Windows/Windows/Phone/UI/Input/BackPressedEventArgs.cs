// Stand-in for the phone's Windows.Phone.UI.Input.BackPressedEventArgs (Windows Runtime); present so the
// parts' using directive for this namespace resolves.
namespace Windows.Phone.UI.Input
{
    public sealed class BackPressedEventArgs
    {
        public bool Handled { get; set; }
    }
}
