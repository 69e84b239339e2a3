// Replaces the phone toolkit's Microsoft.Phone.Controls.SlideTransitionMode.
namespace Microsoft.Phone.Controls
{
    public enum SlideTransitionMode
    {
        SlideLeftFadeIn,
        SlideRightFadeIn,
        SlideRightFadeOut
    }
}
