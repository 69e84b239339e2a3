/*
 * Recommendation holds one recommendation passed between two users: its sender and recipient, the
 * recommended app or app list, a status, creation and change times, and a new flag. Its members
 * are marked for both data-contract and JSON serialization. It implements IBinarySerializable, but
 * both binary members throw, so any code that reads or writes it through that interface fails at
 * runtime.
 */
namespace DraneNo.WindowsPhone8.Model.Models {
    using DraneNo.WindowsPhone8.Model.REST;
    using Newtonsoft.Json;
    using System;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    [DataContract]
    public partial class Recommendation : IBinarySerializable
    {
        /// <summary>
        /// This type is exchanged as JSON or XML only; its binary form is not supported, like AppListV3's.
        /// </summary>
        public void Read(System.IO.BinaryReader reader, ref int schemaVersion)
        {
            // Throws before touching the reader or schemaVersion, so a binary stream that contains
            // this type cannot be read past it.
            throw new NotSupportedException();
        }

        public void Write(System.IO.BinaryWriter writer, int schemaVersion)
        {
            throw new NotSupportedException();
        }

        [JsonProperty, DataMember]
        public Guid RecommendationId { get; set; }
        [DataMember, JsonProperty]
        public string Message { get; set; }
        [JsonProperty,DataMember]
        public string Comment { get; set; }
        [DataMember, JsonProperty]
        public string Status { get; set; }
        [DataMember, JsonProperty]
        public DateTime DateCreated { get; set; }
        [JsonProperty,DataMember]
        public DateTime DateModified { get; set; }
        [JsonProperty,DataMember]
        public UserV3 Sender { get; set; }
        [DataMember, JsonProperty]
        public UserV3 Recipient { get; set; }
        [DataMember, JsonProperty]
        public ApplicationV3 App { get; set; }
        [JsonProperty,DataMember]
        public AppListV3 AppList { get; set; }
        [JsonProperty, DataMember]
        public Guid AppListId { get; set; }
        [JsonProperty, DataMember]
        public bool IsNew { get; set; }
    }
}
