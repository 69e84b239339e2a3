/*
 * Holds a slot's impression URL, click URL and integer slot ID, serialized by DataContract and
 * Json.NET under the property names.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;
using DraneNo.WindowsPhone8.Model.REST;

namespace DraneNo.WindowsPhone8.Model.Models
{
    [DataContract]
    public class DVLUPInfo
    {
        [DataMember, JsonProperty]
        public string ImpressionURL { get; set; }

        [DataMember, JsonProperty]
        public string ClickURL { get; set; }

        [DataMember, JsonProperty]
        public int SlotID { get; set; }
    }
}
