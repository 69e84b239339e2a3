/*
 * Stored notification state: a nullable notification number, which may be absent, and the list of
 * notification groups, which is not initialized.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace DraneNo.WindowsPhone8.Model.Models
{
    [DataContract]
    public class NotificationCache
    {
        [JsonProperty, DataMember]
        public int? NotificationNumber { get; set; }

        [JsonProperty, DataMember]
        public List<NotificationGroup> Groups { get; set; }
    }
}
