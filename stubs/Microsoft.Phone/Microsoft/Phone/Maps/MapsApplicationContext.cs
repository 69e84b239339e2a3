// Stands in for the phone's Microsoft.Phone.Maps.MapsApplicationContext (Microsoft.Phone.Maps.dll): the
// app's map service credentials, kept as given.
namespace Microsoft.Phone.Maps
{
    public sealed class MapsApplicationContext
    {
        public string ApplicationId { get; set; }

        public string AuthenticationToken { get; set; }
    }
}
