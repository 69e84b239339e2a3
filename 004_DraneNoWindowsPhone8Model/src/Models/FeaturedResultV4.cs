/*
 * Featured result in list form: Items holds multi-feature metadata entries, and Dvlup holds apps,
 * each paired with an update date. Neither list is initialized, so either can be null after
 * construction or when the payload omits it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using System.Xml.Serialization;
namespace DraneNo.WindowsPhone8.Model.Models
{
    [DataContract]
    [XmlRoot("FeaturedResultV4")]
    public class FeaturedResultV4 : BaseResultV3
    {
        public const string ElementName = "FeaturedResultV4";

        [JsonProperty, DataMember]
        public List<MultiFeaturedMetadataItem> Items { get; set; }

        [JsonProperty, DataMember]
        public List<DvlupFeaturedItem> Dvlup { get; set; }
    }

    [DataContract]
    public class DvlupFeaturedItem
    {
        [DataMember, JsonProperty]
        public ApplicationV3 App { get; set; }

        [JsonProperty, DataMember]
        public DateTime UpdateDate { get; set; }
    }
}
