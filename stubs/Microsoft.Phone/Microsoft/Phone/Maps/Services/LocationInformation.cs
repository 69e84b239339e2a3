// Stands in for the phone's Microsoft.Phone.Maps.Services.LocationInformation (Microsoft.Phone.Maps.dll).
namespace Microsoft.Phone.Maps.Services
{
    public sealed class LocationInformation
    {
        public MapAddress Address { get; internal set; }
    }
}
