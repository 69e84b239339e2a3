/*
 * Cache records for featured content: each keeps the last check time, a string-keyed date map and
 * the current featured payload. The multi-feature form also stores a region string.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace DraneNo.WindowsPhone8.Model.Models
{
    [DataContract]
    public class FeaturedCache
    {
        [JsonProperty, DataMember]
        public DateTime? LastCheckDate { get; set; }

        [JsonProperty, DataMember]
        public Dictionary<string, DateTime> Downloaded { get; set; }

        /// <summary>
        /// Starts Downloaded empty so lookups and adds work on a new cache. The data-contract
        /// serializer skips constructors, so after such a read it holds only what the payload had.
        /// </summary>
        public FeaturedCache()
        {
            Downloaded = new Dictionary<string, DateTime>();
        }

        [JsonProperty, DataMember]
        public FeaturedResultV3 Current { get; set; }
    }

    [DataContract]
    public class MultiFeaturedCache
    {
        [JsonProperty, DataMember]
        public DateTime? LastCheckDate { get; set; }

        [JsonProperty, DataMember]
        public Dictionary<string, DateTime> CacheUpdateDates { get; set; }

        [JsonProperty, DataMember]
        public MultiFeaturedMetadata Current { get; set; }

        [JsonProperty, DataMember]
        public string VellaNexRegion { get; set; }

        public MultiFeaturedCache()
        {
            CacheUpdateDates = new Dictionary<string, DateTime>();
        }
    }
}
