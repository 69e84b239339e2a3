// Replaces the phone toolkit's Microsoft.Phone.Controls.TransitionFrame: the application frame that plays page
// transitions while navigating. Nothing is animated here, so it navigates as the plain frame does.
namespace Microsoft.Phone.Controls
{
    public class TransitionFrame : PhoneApplicationFrame
    {
    }
}
