/*
 * Wraps ActivityResultV3 with the created entity under XML root element Result; TEntity must be
 * IBinarySerializable and have a parameterless constructor.
 */
using System.Xml.Serialization;
using Newtonsoft.Json;
using System.Runtime.Serialization;
using DraneNo.WindowsPhone8.Model.REST;

namespace DraneNo.WindowsPhone8.Model.Models
{
    [XmlRoot(ElementName = "Result")]
    [DataContract]
    public class CreationResultV3<TEntity> : ActivityResultV3 where TEntity : IBinarySerializable, new()
    {

        [JsonProperty]
        [DataMember]
        [XmlElement]
        public TEntity Entity { get; set; }
    }
}
