using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace DraneNo.WindowsPhone8.Model.Models
{
    /// <summary>
    /// Feed item: a user appended apps to a list.
    /// </summary>
    [DataContract]
    public class AppendAppMyFeedItem
    {
        [DataMember, JsonProperty]
        public UserV3 User { get; set; }

        [DataMember, JsonProperty]
        public AppListV3 AppList { get; set; }

        [DataMember, JsonProperty]
        public List<AppListItemV3> AppListItems { get; set; }
    }

    /// <summary>
    /// Feed item: users thanked a list.
    /// </summary>
    [DataContract]
    public class ThankListMyFeedItem
    {
        [DataMember, JsonProperty]
        public AppListV3 AppListThanked { get; set; }

        [DataMember, JsonProperty]
        public List<UserV3> Users { get; set; }
    }

    /// <summary>
    /// Feed item: a user followed other users.
    /// </summary>
    [DataContract]
    public class FollowMyFeedItem
    {
        [DataMember, JsonProperty]
        public UserV3 User { get; set; }

        [DataMember, JsonProperty]
        public List<UserV3> Users { get; set; }
    }
}
