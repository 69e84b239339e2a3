/*
 * Models a discover response. DiscoverResultV3 extends BaseResultV3 with a list of
 * DiscoverCategoryV3 entries plus a category count, an order string and a region. Each category
 * has a title, a numeric id and its own list of AppListV3 app lists, so the data nests as result,
 * then category, then app list.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Runtime.Serialization;
using DraneNo.WindowsPhone8.Model.REST;

namespace DraneNo.WindowsPhone8.Model.Models
{
    [DataContract]
    public partial class DiscoverCategoryV3 : IBinarySerializable
    {
        /// <summary>
        /// This type is exchanged as JSON or XML only; its binary form is not supported, like AppListV3's.
        /// </summary>
        public void Read(System.IO.BinaryReader reader, ref int schemaVersion)
        {
            throw new NotSupportedException();
        }

        public void Write(System.IO.BinaryWriter writer, int schemaVersion)
        {
            throw new NotSupportedException();
        }

        [DataMember, JsonProperty]
        public string Title { get; set; }

        [JsonProperty]
        [DataMember]
        public int CategoryId { get; set; }

        [JsonProperty]
        [DataMember]
        public List<AppListV3> AppLists { get; set; }
    }

    [DataContract]
    public partial class DiscoverResultV3 : BaseResultV3, IBinarySerializable
    {
        [JsonProperty]
        [DataMember]
        public List<DiscoverCategoryV3> Categories { get; set; }

        /// <summary>
        /// Stored separately from Categories, and nothing here keeps it equal to Categories.Count.
        /// </summary>
        [JsonProperty]
        [DataMember]
        public int CategoryCount { get; set; }

        /// <summary>
        /// Free-form string, which this code neither parses nor limits to fixed values.
        /// </summary>
        [JsonProperty]
        [DataMember]
        public string Order { get; set; }

        [DataMember, JsonProperty]
        public string Region { get; set; }
    }
}
