/*
 * Generic activity result carrying one changed entity of any type T, written under an XML root
 * named Result.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;
using DraneNo.WindowsPhone8.Model.REST;
using Newtonsoft.Json;

namespace DraneNo.WindowsPhone8.Model.Models
{
    [XmlRoot(ElementName="Result")]
    [DataContract]
    public class EntityChangedResultV3<T> : ActivityResultV3
    {
        [DataMember]
        [JsonProperty]
        [XmlElement]
        public T Entity { get; set; }
    }
}
