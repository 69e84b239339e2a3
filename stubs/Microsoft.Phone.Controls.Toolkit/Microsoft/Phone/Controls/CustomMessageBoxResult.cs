// Replaces the phone toolkit's Microsoft.Phone.Controls.CustomMessageBoxResult: which way a CustomMessageBox was closed.
namespace Microsoft.Phone.Controls
{
    public enum CustomMessageBoxResult
    {
        LeftButton,
        RightButton,
        None
    }
}
