// Stands in for the phone's Microsoft.Phone.Shell.StartupMode (Microsoft.Phone.dll).
namespace Microsoft.Phone.Shell
{
    public enum StartupMode
    {
        Launch = 0,
        Activate = 1
    }
}
