/*
 * A category node with numeric codes, a title and an invariant name. SubCategories holds more
 * AppCategory instances, so categories form a tree. No constructor sets it, so it stays null until
 * it is assigned or deserialized.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace DraneNo.WindowsPhone8.Model.Models
{
	[DataContract]
    public class AppCategory
    {
        #region · Properties ·

        [JsonProperty]
        [DataMember]
        public int[] Codes { get; set; }
        
        [DataMember]
        [JsonProperty]
        public string Title { get; set; }

        [JsonProperty]
        [DataMember]
        public string InvariantName { get; set; }

        [JsonProperty]
        [DataMember]
        public List<AppCategory> SubCategories { get; set; }

        #endregion
    }
}
