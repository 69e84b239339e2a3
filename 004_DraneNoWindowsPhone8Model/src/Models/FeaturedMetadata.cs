/*
 * Result naming a featured entity by its id and update date. ElementName holds the same text as
 * the XmlRoot name.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Newtonsoft.Json;
using DraneNo.WindowsPhone8.Model.REST;

namespace DraneNo.WindowsPhone8.Model.Models
{
    [DataContract]
    [XmlRoot("FeaturedMetadata")]
    public class FeaturedMetadata : BaseResultV3
    {
        public const string ElementName = "FeaturedMetadata";


        [JsonProperty, DataMember]
        public string EntityId { get; set; }

        [JsonProperty, DataMember]
        public DateTime UpdateDate { get; set; }
   
        public FeaturedMetadata()
        {
        }
    }
}
