// Stands in for the phone's Microsoft.Phone.Maps.Services.MapAddress (Microsoft.Phone.Maps.dll).
namespace Microsoft.Phone.Maps.Services
{
    public sealed class MapAddress
    {
        public string Neighborhood { get; internal set; }

        public string District { get; internal set; }

        public string City { get; internal set; }

        public string County { get; internal set; }

        public string Country { get; internal set; }
    }
}
