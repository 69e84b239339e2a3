// Stands in for the phone's Microsoft.Phone.Net.NetworkInformation.ConnectState (Microsoft.Phone.dll).
namespace Microsoft.Phone.Net.NetworkInformation
{
    public enum ConnectState
    {
        Disconnected = 0,
        Connected = 1
    }
}
