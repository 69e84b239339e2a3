/*
 * Describes app-promotion data as plain serializable shapes. AppsCountEntryV3 pairs a platform
 * string with a count, and AppStoreApp holds one store listing with image, identifier, price and
 * rating fields. Both opt in member by member with DataMember and JsonProperty, so
 * DataContractSerializer and Json.NET read and write the same property names.
 */
using System;
using Newtonsoft.Json;
using System.Runtime.Serialization;
using DraneNo.WindowsPhone8.Model.REST;

namespace DraneNo.WindowsPhone8.Model.Models
{
    [DataContract]
    public class AppsCountEntryV3
    {
        [DataMember]
        [JsonProperty]
        public string Platform { get; set; }

        [DataMember, JsonProperty]
        public int Count { get; set; }

        /// <summary>
        /// Json.NET can build this type through this constructor by matching parameter names to
        /// JSON properties, since the class declares no parameterless constructor.
        /// </summary>
        public AppsCountEntryV3(string platform, int count)
        {
            Platform = platform;
            Count = count;
        }
    }

    [DataContract]
    public partial class AppStoreApp : IBinarySerializable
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
        public ImageV3 AppImage { get; set; }

        [DataMember, JsonProperty]
        public string AppID { get; set; }

        [DataMember, JsonProperty]
        public string Title { get; set; }

        [DataMember, JsonProperty]
        public string PublisherName { get; set; }

        /// <summary>
        /// Kept as raw text, so no date parsing or culture handling happens on deserialize.
        /// </summary>
        [DataMember, JsonProperty]
        public string ReleaseDate { get; set; }

        [DataMember, JsonProperty]
        public string DisplayPrice { get; set; }

        [DataMember, JsonProperty]
        public double Price { get; set; }

        [DataMember, JsonProperty]
        public string Currency { get; set; }

        [DataMember, JsonProperty]
        public double AverageUserRating { get; set; }

        [DataMember, JsonProperty]
        public int UserRatingCount { get; set; }
    }
}
