// Stand-in for the phone's Windows.Phone.System.UserProfile.LockScreenRequestResult (Windows Runtime).
namespace Windows.Phone.System.UserProfile
{
    public enum LockScreenRequestResult
    {
        Denied = 0,
        Granted = 1
    }
}
