/*
 * Carries the parameters for a start-source call; a DataContract serializer writes only the
 * DataMember properties, each under the short name in its attribute, such as lat and lng.
 */
using System.Runtime.Serialization;

namespace Telnezo.Api.Request
{
    [DataContract]
    public class StartSourceRequest
    {
        [DataMember(Name = "time")]
        public string Time { get; set; }

        [DataMember(Name = "timeNow")]
        public string TimeNow { get; set; }

        [DataMember(Name = "lat")]
        public float Latitude { get; set; }

        [DataMember(Name = "lng")]
        public float Longitude { get; set; }

        [DataMember(Name = "duration")]
        public float Duration { get; set; }

        [DataMember(Name = "localId")]
        public string LocalId { get; set; }
    }
}
