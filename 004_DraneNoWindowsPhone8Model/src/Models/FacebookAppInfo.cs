/*
 * Holds the Facebook client id and permission names, serialized by both Json.NET and data
 * contracts.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace DraneNo.WindowsPhone8.Model.Models
{
    [DataContract]
    public class FacebookAppInfo
    {
        [JsonProperty, DataMember]
        public string ClientId { get; set; }

        [JsonProperty, DataMember]
        public string[] Permissions { get; set; }
    }
}
