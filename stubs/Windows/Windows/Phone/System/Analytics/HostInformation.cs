// Stand-in for the phone's Windows.Phone.System.Analytics.HostInformation (Windows Runtime); present so the
// parts' using directive for this namespace resolves.
namespace Windows.Phone.System.Analytics
{
    public static class HostInformation
    {
    }
}
