/*
 * Request body with a latitude, longitude and kind string, sent under the short JSON keys "lat",
 * "lng" and "kind".
 */
using System.Runtime.Serialization;

namespace Telnezo.Api.Request
{
    [DataContract]
    public class NearbyRequest
    {
        [DataMember(Name = "lat")]
        public float Latitude { get; set; }

        [DataMember(Name = "lng")]
        public float Longitude { get; set; }

        [DataMember(Name = "kind")]
        public string Kind { get; set; }
    }
}
