/*
 * Ways of hiding: hide and activate, with animation, or without.
 */
namespace Nokia.CreativeStudio.Model
{
    public enum HidingMode
    {
        HideAndActivate,
        HideWithAnimation,
        HideWithoutAnimation
    }
}
