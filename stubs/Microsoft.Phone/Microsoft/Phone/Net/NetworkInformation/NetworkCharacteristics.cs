// Stands in for the phone's Microsoft.Phone.Net.NetworkInformation.NetworkCharacteristics (Microsoft.Phone.dll).
namespace Microsoft.Phone.Net.NetworkInformation
{
    public enum NetworkCharacteristics
    {
        None = 0,
        Roaming = 1
    }
}
