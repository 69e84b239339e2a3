using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace DraneNo.WindowsPhone8.Model.Models
{
    /// <summary>
    /// A public app list that holds an app, as listed on the app.
    /// </summary>
    [DataContract]
    public class ListedEntryV3
    {
        [DataMember, JsonProperty]
        public Guid AppListId { get; set; }

        [DataMember, JsonProperty]
        public string Title { get; set; }

        [DataMember, JsonProperty]
        public UserV3 Publisher { get; set; }
    }
}
