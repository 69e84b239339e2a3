/*
 * Data contracts for REST results and requests covering settings, signup, social media, spotlight
 * search, leaderboards and per-event notification preferences. Every data member carries both
 * DataMember and JsonProperty, so the same classes serve the data-contract serializer and
 * Newtonsoft.Json. Only SignupResultV3 and SocialMediaInfo also write themselves to a binary
 * stream, and their Read and Write must consume and emit fields in the same order.
 * NotificationSettings adds an indexer and an enumeration over its six named properties, so
 * callers can reach a setting by NotificationEventType instead of by property name.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.IO;

using Newtonsoft.Json;

using DraneNo.WindowsPhone8.Model.REST;
using System.Runtime.Serialization;

namespace DraneNo.WindowsPhone8.Model.Models {
    /// <summary>
    /// Settings arrive as a list of Key/Value string pairs. Nothing here merges or rejects
    /// duplicate keys.
    /// </summary>
    [DataContract]
    public class SettingsResultV3 : BaseResultV3 {
        [DataMember]
        [JsonProperty]
        public List<SettingV3> Settings { get; set; }
    }

    [DataContract]
    public class SettingV3 {
        [DataMember]
        [JsonProperty]
        public string Key { get; set; }

        [DataMember]
        [JsonProperty]
        public string Value { get; set; }
    }

    [DataContract]
    public class SignupResultV3 : BaseResultV3 {
        [DataMember]
        [JsonProperty]
        public ApplicationV3 FeaturedApp { get; set; }

        [DataMember]
        [JsonProperty]
        public int Version { get; set; }

        /// <summary>
        /// Base fields are read first because Write emits them first. schemaVersion is passed by
        /// ref, so the test below sees whatever value base.Read leaves in it. A stream at schema 6
        /// yields only the base fields, leaving Version at 0 and FeaturedApp null.
        /// </summary>
        public override void Read(BinaryReader reader, ref int schemaVersion) {
            base.Read(reader, ref schemaVersion);
            if(schemaVersion>= 7) {
                Version = reader.ReadInt32();
                FeaturedApp = reader.ReadGeneric<ApplicationV3>(schemaVersion);
            }
        }
        /// <summary>
        /// Mirrors Read: base fields, then, from schema 7 on, Version followed by FeaturedApp.
        /// Swapping these two writes would misalign every later read.
        /// </summary>
        public override void Write(BinaryWriter writer, int schemaVersion) {
            base.Write(writer, schemaVersion);
            if(schemaVersion >= 7) {
                writer.Write(Version);
                writer.Write(FeaturedApp, schemaVersion);
            }                        
        }
    }

    /// <summary>
    /// Binary form has no schemaVersion checks. All four fields are read and written on every
    /// version.
    /// </summary>
    [DataContract]
    public class SocialMediaInfo : IBinarySerializable {
        [DataMember]
        [JsonProperty]
        public string FacebookId { get; set; }

        [DataMember]
        [JsonProperty]
        public string FacebookUserName { get; set; }

        [DataMember]
        [JsonProperty]
        public long? TwitterId { get; set; }

        [DataMember]
        [JsonProperty]
        public string TwitterName { get; set; }

        /// <summary>
        /// Reads the fields in exactly the order Write emits them: FacebookId, FacebookUserName,
        /// TwitterId, TwitterName.
        /// </summary>
        public void Read(BinaryReader reader, ref int schemaVersion) {
            this.FacebookId = reader.ReadString();
            this.FacebookUserName = reader.ReadString();
            this.TwitterId = reader.ReadInt64();
            this.TwitterName = reader.ReadString();
        }

        public void Write(BinaryWriter writer, int schemaVersion) {
            writer.WriteString(this.FacebookId);
            writer.WriteString(this.FacebookUserName);
            // A null TwitterId is written as 0. Read then restores it as 0, not null, so absence
            // does not survive a binary round trip.
            writer.Write(this.TwitterId ?? 0);
            writer.WriteString(this.TwitterName);
        }
    }

    [DataContract]
    public class SocialMediaResultV3 : BaseResultV3 {
        [DataMember]
        [JsonProperty]
        [System.Xml.Serialization.XmlArray()]
        public SocialMediaInfo SocialMediaInfo { get; set; }
    }

    /// <summary>
    /// PageIndex and PageSize are nullable, so a request can leave paging unset. Body carries the
    /// QueryToken wrapped in JsonContent.
    /// </summary>
    [DataContract]
    public class SpotlightRequestV3 : Requests.PersonalizedRequest {
        [DataMember]
        [JsonProperty]
        [Optional]
        public int? PageIndex { get; set; }
        [DataMember]
        [JsonProperty]
        [Optional]
        public int? PageSize { get; set; }
        [DataMember]
        [JsonProperty]
        [RequestContent]
        public JsonContent<SpotlightRequestV3Body> Body { get; set; }
    }

    public class SpotlightRequestV3Body {
        [DataMember]
        [JsonProperty]
        public string QueryToken { get; set; }
    }

    /// <summary>
    /// QueryToken travels beside the app list in the same result.
    /// </summary>
    [DataContract]
    public class SpotLightResultV3 : BaseResultV3 {
        [DataMember]
        [JsonProperty]
        [System.Xml.Serialization.XmlArray()]
        public List<ApplicationV3> Apps { get; set; }
        [DataMember]
        [JsonProperty]
        [System.Xml.Serialization.XmlArray()]
        public string QueryToken { get; set; }

        /// <summary>
        /// Starting with an empty list lets callers add to Apps on a freshly constructed result
        /// without a null check. The data-contract serializer does not run constructors, so a
        /// result it deserializes can still hold a null Apps.
        /// </summary>
        public SpotLightResultV3() {
            Apps = new List<ApplicationV3>();
        }
    }

    /// <summary>
    /// Groups apps into titled sections instead of SpotLightResultV3's single list. There is no
    /// constructor, so Sections stays null until it is assigned or deserialized.
    /// </summary>
    [DataContract]
    public class SpotlightResultV4 : BaseResultV3 {
        [DataMember]
        [JsonProperty]
        public List<SpotlightSectionV4> Sections { get; set; }
        [DataMember]
        [JsonProperty]
        public string QueryToken { get; set; }
    }

    /// <summary>
    /// SectionSize is a separate member. Nothing here keeps it equal to Apps.Count.
    /// </summary>
    [DataContract]
    public class SpotlightSectionV4 {

        [DataMember]
        [JsonProperty]
        public int SectionIndex { get; set; }

        [DataMember]
        [JsonProperty]
        public string Title { get; set; }

        [DataMember]
        [JsonProperty]
        public List<ApplicationV3> Apps { get; set; }

        [DataMember]
        [JsonProperty]
        public int SectionSize { get; set; }

    }

    /// <summary>
    /// Carries only the NPSPrompt flag on top of the base result fields.
    /// </summary>
    [DataContract]
    public class StatLaunchResult : BaseResultV3 {
        [DataMember]
        [JsonProperty]
        public bool NPSPrompt { get; set; }
    }

    /// <summary>
    /// ElementName feeds the XmlRoot attribute, so the XML root element of this result is named by
    /// that constant. Each leaderboard is a dictionary from Interval to a plain ranked list.
    /// </summary>
    [DataContract]
    [System.Xml.Serialization.XmlRoot(LeaderBoardResultV3.ElementName)]
    public class LeaderBoardResultV3 : BaseResultV3 {
        public const string ElementName = "TopListsResult";
        [DataMember]
        [JsonProperty]
        public Dictionary<Interval, List<UserV3>> TopFollowedUsers { get; set; }
        [DataMember]
        [JsonProperty]
        public Dictionary<Interval, List<AppListV3>> TopThankedLists { get; set; }
        [DataMember]
        [JsonProperty]
        public Dictionary<Interval, List<ApplicationV3>> TopListedApps { get; set; }
        [DataMember]
        [JsonProperty]
        public Dictionary<Interval, List<UserV3>> TopAppAdders { get; set; }
        [DataMember]
        [JsonProperty]
        public Dictionary<Interval, List<UserV3>> TopAppListCreators { get; set; }

        /// <summary>
        /// All five dictionaries start empty, so lookups and adds on a new instance need no null
        /// checks. An Interval with no entry simply has no key.
        /// </summary>
        public LeaderBoardResultV3() {
            TopFollowedUsers = new Dictionary<Interval, List<UserV3>>();
            TopThankedLists = new Dictionary<Interval, List<AppListV3>>();
            TopListedApps = new Dictionary<Interval, List<ApplicationV3>>();
            TopAppAdders = new Dictionary<Interval, List<UserV3>>();
            TopAppListCreators = new Dictionary<Interval, List<UserV3>>();
        }
    }

    /// <summary>
    /// Same layout as LeaderBoardResultV3, but each list is a PagedList and TopDownloaders is
    /// added. Both classes use the same XML root name, so that name alone does not tell them apart.
    /// </summary>
    [DataContract]
    [System.Xml.Serialization.XmlRoot(LeaderBoardResultV4.ElementName)]
    public class LeaderBoardResultV4 : BaseResultV3 {
        public const string ElementName = "TopListsResult";
        [DataMember]
        [JsonProperty]
        public Dictionary<Interval, PagedList<UserV3>> TopFollowedUsers { get; set; }
        [DataMember]
        [JsonProperty]
        public Dictionary<Interval, PagedList<AppListV3>> TopThankedLists { get; set; }
        [DataMember]
        [JsonProperty]
        public Dictionary<Interval, PagedList<ApplicationV3>> TopListedApps { get; set; }
        [DataMember]
        [JsonProperty]
        public Dictionary<Interval, PagedList<UserV3>> TopAppAdders { get; set; }
        [DataMember]
        [JsonProperty]
        public Dictionary<Interval, PagedList<UserV3>> TopAppListCreators { get; set; }
        [DataMember]
        [JsonProperty]
        public Dictionary<Interval, PagedList<UserV3>> TopDownloaders { get; set; }

        /// <summary>
        /// Initializes all six dictionaries, including TopDownloaders, to empty.
        /// </summary>
        public LeaderBoardResultV4() {
            TopFollowedUsers = new Dictionary<Interval, PagedList<UserV3>>();
            TopThankedLists = new Dictionary<Interval, PagedList<AppListV3>>();
            TopListedApps = new Dictionary<Interval, PagedList<ApplicationV3>>();
            TopAppAdders = new Dictionary<Interval, PagedList<UserV3>>();
            TopAppListCreators = new Dictionary<Interval, PagedList<UserV3>>();
            TopDownloaders = new Dictionary<Interval, PagedList<UserV3>>();
        }
    }

    [DataContract]
    public class TwitterAppInfo {
        [DataMember]
        [JsonProperty]
        public string ConsumerKey { get; set; }
    }

    [DataContract]
    public partial class UserSettingsV3 : IBinarySerializable {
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

        /// <summary>
        /// Per-event notification choices; see NotificationSettings for access by event type.
        /// </summary>
        [DataMember]
        [JsonProperty]
        public NotificationSettings NotificationSettings { get; set; }
    }

    /// <summary>
    /// Holds one NotificationSetting per supported event type. Any of the six may be null when
    /// absent from the payload.
    /// </summary>
    [DataContract]
    public class NotificationSettings {
        [DataMember]
        [JsonProperty]
        public NotificationSetting AppendApp { get; set; }
        [DataMember]
        [JsonProperty]
        public NotificationSetting Relist { get; set; }
        [DataMember]
        [JsonProperty]
        public NotificationSetting FollowUser { get; set; }
        [DataMember]
        [JsonProperty]
        public NotificationSetting FollowAppList { get; set; }
        [DataMember]
        [JsonProperty]
        public NotificationSetting Thank { get; set; }
        [DataMember]
        [JsonProperty]
        public NotificationSetting Recommend { get; set; }

        /// <summary>
        /// Excluded from both serializers, so only the six named properties are written. This
        /// indexer is just a lookup by NotificationEventType.
        /// </summary>
        [IgnoreDataMember]
        [JsonIgnore]
        public NotificationSetting this[NotificationEventType type] {
            // Maps each handled event type to its property. Any other enum value throws
            // NotSupportedException rather than returning null.
            get {
                switch(type) {
                    case NotificationEventType.AppendApp:
                        return AppendApp;
                    case NotificationEventType.Relist:
                        return Relist;
                    case NotificationEventType.FollowUser:
                        return FollowUser;
                    case NotificationEventType.FollowAppList:
                        return FollowAppList;
                    case NotificationEventType.Thank:
                        return Thank;
                    case NotificationEventType.Recommend:
                        return Recommend;
                    default:throw new NotSupportedException();
                }
            }
            // Stamps value.Type with the slot's type before storing it, so a stored setting always
            // reports the slot it occupies. Example: this[Thank] = new
            // NotificationSetting(FollowUser, a, b) stores into Thank with Type set to Thank. A
            // null value fails on this first line before any property changes. Assigning a
            // property directly skips this stamping.
            set {
                value.Type = type;
                switch(type) {
                    case NotificationEventType.AppendApp:
                        AppendApp = value;break;
                    case NotificationEventType.Relist:
                        Relist = value;break;
                    case NotificationEventType.FollowUser:
                        FollowUser = value;break;
                    case NotificationEventType.FollowAppList:
                        FollowAppList = value;break;
                    case NotificationEventType.Thank:
                        Thank = value;break;
                    case NotificationEventType.Recommend:
                        Recommend = value;break;
                    default:throw new NotSupportedException();
                }
            }
        }

        /// <summary>
        /// Also excluded from serialization. It yields all six properties in a fixed order,
        /// AppendApp through Recommend, including nulls for unset ones. Being an iterator, it reads
        /// each property only when enumeration reaches it.
        /// </summary>
        [IgnoreDataMember]
        [JsonIgnore]
        public IEnumerable<NotificationSetting> All {
            get {
                yield return AppendApp;
                yield return Relist;
                yield return FollowUser;
                yield return FollowAppList;
                yield return Thank;
                yield return Recommend;
            }
        }
    }

    [DataContract]
    public class NotificationSetting {
        /// <summary>
        /// Parameterless constructor for deserializers and object initializers.
        /// </summary>
        public NotificationSetting(){}
        /// <summary>
        /// Fills all three members at once, including Type. The indexer setter overwrites Type
        /// anyway when the setting is stored through it.
        /// </summary>
        public NotificationSetting(NotificationEventType type, NotificationFrequency inApp, NotificationFrequency email) {
            Type = type;
            InAppNotifications = inApp;
            Email = email;
        }

        [DataMember]
        [JsonProperty]
        public NotificationEventType Type { get; set; }
        [DataMember]
        [JsonProperty]
        public NotificationFrequency InAppNotifications { get; set; }
        [DataMember]
        [JsonProperty]
        public NotificationFrequency Email { get; set; }
    }

}
