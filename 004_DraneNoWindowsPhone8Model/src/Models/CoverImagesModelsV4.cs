/*
 * Holds a downloaded cover image catalogue grouped into categories, stamped with the download time
 * and a country code. Each CoverImageCategoryV4 carries a numeric Id, a title, a base URL and an
 * explicit list of image ids, where CoverImageV3 carries only a count.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Runtime.Serialization;
using DraneNo.WindowsPhone8.Model.REST;

namespace DraneNo.WindowsPhone8.Model.Models
{
    [DataContract]
    public partial class CoverImagesV4 : IBinarySerializable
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
        public DateTime DownloadDate { get; set; }

        [DataMember, JsonProperty]
        public List<CoverImageCategoryV4> Items { get; set; }

        [JsonProperty]
        [DataMember]
        public string CountryCode { get; set; }

        /// <summary>
        /// Json.NET calls this parameterless constructor before it fills the properties.
        /// </summary>
        public CoverImagesV4() { }
    }

    [DataContract]
    public class CoverImageCategoryV4
    {
        [JsonProperty]
        [DataMember]
        public int Id { get; set; }

        [JsonProperty]
        [DataMember]
        public string Title { get; set; }

        [JsonProperty]
        [DataMember]
        public string BaseUrl { get; set; }

        /// <summary>
        /// Stays null unless it is set or deserialized, and the entries are plain strings with no
        /// format check here.
        /// </summary>
        [DataMember, JsonProperty]
        public List<string> ImageIds { get; set; }
    }
}
