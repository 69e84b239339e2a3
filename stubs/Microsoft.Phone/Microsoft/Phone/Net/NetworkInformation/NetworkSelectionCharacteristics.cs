// Stands in for the phone's Microsoft.Phone.Net.NetworkInformation.NetworkSelectionCharacteristics (Microsoft.Phone.dll).
namespace Microsoft.Phone.Net.NetworkInformation
{
    public enum NetworkSelectionCharacteristics
    {
        Cellular = 1,
        NonCellular = 2
    }
}
