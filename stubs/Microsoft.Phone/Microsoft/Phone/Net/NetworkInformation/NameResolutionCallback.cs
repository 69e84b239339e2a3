// Stands in for the phone's Microsoft.Phone.Net.NetworkInformation.NameResolutionCallback (Microsoft.Phone.dll).
namespace Microsoft.Phone.Net.NetworkInformation
{
    public delegate void NameResolutionCallback(NameResolutionResult result);
}
