// Stands in for the phone's Microsoft.Phone.Net.NetworkInformation.NetworkNotificationType (Microsoft.Phone.dll).
namespace Microsoft.Phone.Net.NetworkInformation
{
    public enum NetworkNotificationType
    {
        InterfaceConnected = 0,
        InterfaceDisconnected = 1,
        CharacteristicUpdate = 2
    }
}
