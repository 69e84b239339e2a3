/*
 * Stores a list of search suggestion strings together with a country code and download date, each
 * marked for Json.NET and DataContract serialization.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Runtime.Serialization;
using DraneNo.WindowsPhone8.Model.REST;
using System.IO;

namespace DraneNo.WindowsPhone8.Model.Models
{
    [DataContract]
    public class SearchSuggestionsV3 : IBinarySerializable
    {
        [JsonProperty]
        [DataMember]
        public DateTime DownloadDate { get; set; }

        [DataMember]
        [JsonProperty]
        public string CountryCode { get; set; }

        [JsonProperty]
        [DataMember]
        public List<string> Suggestions { get; set; }

        #region Ctor

        /// <summary>
        /// Leaves Suggestions and CountryCode null and DownloadDate at DateTime.MinValue until a
        /// deserializer or caller fills them.
        /// </summary>
        public SearchSuggestionsV3()
        {
        }

        #endregion

        public void Read(BinaryReader reader, ref int schemaVersion)
        {
            throw new NotImplementedException();
        }

        public void Write(BinaryWriter writer, int schemaVersion)
        {
            throw new NotImplementedException();
        }
    }
}
