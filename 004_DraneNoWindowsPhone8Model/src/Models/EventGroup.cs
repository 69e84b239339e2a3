/*
 * Data container for one group of notification events. It holds the group's type, id, date, new
 * flag and entity type, next to separate lists for app appends, user follows, list follows,
 * recommendations, thanks and relists.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace DraneNo.WindowsPhone8.Model.Models
{
    [DataContract]
    public class EventGroup
    {
        [JsonProperty, DataMember]
        public NotificationEventType EventType { get; set; }

        [JsonProperty, DataMember]
        public string GroupId { get; set; }

        [JsonProperty, DataMember]
        public DateTime Date { get; set; }

        [DataMember, JsonProperty]
        public bool IsNew { get; set; }

        [DataMember, JsonProperty]
        public string GroupEntityType { get; set; }

        /// <summary>
        /// None of the event lists is initialized here, so consumers must handle null as well as
        /// empty lists.
        /// </summary>
        [JsonProperty, DataMember]
        public List<AppListItemV3> AppendAppEvents { get; set; }

        [DataMember, JsonProperty]
        public List<ListAndUserNotification> FollowUserEvents { get; set; }

        [JsonProperty, DataMember]
        public List<ListAndUserNotification> FollowAppListEvents { get; set; }

        [JsonProperty, DataMember]
        public List<Recommendation> RecommendEvents { get; set; }

        [JsonProperty, DataMember]
        public List<ListAndUserNotification> ThankEvents { get; set; }

        [JsonProperty, DataMember]
        public List<AppListItemV3> RelistEvents { get; set; }
    }
}
