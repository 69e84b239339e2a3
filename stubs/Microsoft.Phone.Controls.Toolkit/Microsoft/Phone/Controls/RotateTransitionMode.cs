// Replaces the phone toolkit's Microsoft.Phone.Controls.RotateTransitionMode.
namespace Microsoft.Phone.Controls
{
    public enum RotateTransitionMode
    {
        In90Clockwise,
        In90Counterclockwise,
        In180Clockwise,
        In180Counterclockwise
    }
}
