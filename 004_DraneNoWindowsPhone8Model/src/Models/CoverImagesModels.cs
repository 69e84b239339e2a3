/*
 * Holds a downloaded set of cover image entries. CoverImagesV3 stamps the download time and lists
 * CoverImageV3 items, each giving a base URL, an item count and a title.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Runtime.Serialization;
using DraneNo.WindowsPhone8.Model.REST;

namespace DraneNo.WindowsPhone8.Model.Models
{
    [DataContract]
    public class CoverImageV3
    {
        /// <summary>
        /// The lower-case property names become the wire names, since neither DataMember nor
        /// JsonProperty sets a Name here.
        /// </summary>
        [JsonProperty]
        [DataMember]
        public string baseUrl { get; set; }

        [DataMember, JsonProperty]
        public int numItems { get; set; }

        [DataMember, JsonProperty]
        public string title { get; set; }
    }

    [DataContract]
    public partial class CoverImagesV3 : IBinarySerializable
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

        [JsonProperty]
        [DataMember]
        public DateTime DownloadDate { get; set; }

        /// <summary>
        /// Stays null unless it is set or deserialized, because nothing here creates the list.
        /// </summary>
        [JsonProperty]
        [DataMember]
        public List<CoverImageV3> Items { get; set; }
    }
}
