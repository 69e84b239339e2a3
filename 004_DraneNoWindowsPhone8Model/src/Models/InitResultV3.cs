/*
 * Result holding boolean page flags keyed by string, plus the Twitter and Facebook app settings.
 * None of these is initialized, so each may be null when the payload omits it.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using DraneNo.WindowsPhone8.Model.REST;
using System.Xml.Serialization;

namespace DraneNo.WindowsPhone8.Model.Models
{
    [DataContract]
    public class InitResultV3 : BaseResultV3
    {
        [DataMember, JsonProperty, XmlArray]
        public Dictionary<string, bool> PageConfiguration { get; set; }

        [JsonProperty, DataMember]
        public TwitterAppInfo TwitterAppInfo { get; set; }

        [JsonProperty, DataMember]
        public FacebookAppInfo FacebookAppInfo { get; set; }
    }
}
