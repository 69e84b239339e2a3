/*
 * Request body pairing a device id with a URI; the MpnsUri property is serialized as "uri".
 */
using System.Runtime.Serialization;

namespace Telnezo.Api.Request
{
    [DataContract]
    public class SetMpnsUriRequest
    {
        [DataMember(Name = "deviceId")]
        public string DeviceId { get; set; }

        [DataMember(Name = "uri")]
        public string MpnsUri { get; set; }
    }
}
