// Stands in for the phone's Microsoft.Phone.Info.PowerSource (Microsoft.Phone.dll).
namespace Microsoft.Phone.Info
{
    public enum PowerSource
    {
        Battery = 0,
        External = 1
    }
}
