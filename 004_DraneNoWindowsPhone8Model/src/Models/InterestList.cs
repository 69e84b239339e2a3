/*
 * Two-level interest catalogue: the list holds groups, and each group has an image string and its
 * own list of category entries. Neither list is created by default.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace DraneNo.WindowsPhone8.Model.Models
{
    [DataContract]
    public class InterestList
    {
        [JsonProperty, DataMember]
        public List<InterestGroupEntry> Items { get; set; }
    }

    [DataContract]
    public class InterestGroupEntry
    {
        [JsonProperty, DataMember]
        public string Image { get; set; }

        [JsonProperty, DataMember]
        public List<InterestCategoryEntry> Items { get; set; }
    }
}
