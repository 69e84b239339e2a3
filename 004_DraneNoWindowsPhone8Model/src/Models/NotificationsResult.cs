/*
 * Shapes for notification settings and notification results. NotificationsResult adds a list of
 * groups and a continuation token to the new-notification count from NotificationInfo. Each group
 * has an event type, a date, a new flag, an item count and a set of payload slots. Users and
 * comments in the payloads are wrapped in NotificationItem<T>, which adds a date and a new flag to
 * any value. Moderation entries extend that wrapper. Two enum fields are shadowed by string
 * properties, so the data-contract serializer writes and reads them by member name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.Serialization;
using DraneNo.WindowsPhone8.Model.REST;
using Newtonsoft.Json;

namespace DraneNo.WindowsPhone8.Model.Models
{
    [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "double")]
    [DataContract]
    public class NotificationMediumRequest
    {
        [DataMember]
        [JsonProperty]
        public EnumNotificationMedium NotificationMedium { get; set; }

        [JsonProperty]
        [DataMember]
        public bool IsEnabled { get; set; }
    }

    [DataContract]
    public class NotificationSettingsItem : IBinarySerializable
    {
        /// <summary>
        /// Pairs a notification type with the per-medium on/off switches wanted for it.
        /// </summary>
        [DataMember]
        [JsonProperty]
        public List<NotificationMediumRequest> RequiredMediums { get; set; }

        [DataMember]
        [JsonProperty]
        public EnumNotificationType NotificationType { get; set; }

        #region IBinarySerializable Members

        public void Read(System.IO.BinaryReader reader, ref int schemaVersion)
        {
            throw new NotImplementedException();
        }

        public void Write(System.IO.BinaryWriter writer, int schemaVersion)
        {
            throw new NotImplementedException();
        }

        #endregion
    }

    [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "double")]
    [DataContract]
    public class NotificationInfo : BaseResultV3
    {
        /// <summary>
        /// Holds only the count. NotificationsResult inherits it and adds the groups, so both
        /// shapes share this field.
        /// </summary>
        [DataMember]
        [JsonProperty]
        public int NewNotificationsCount { get; set; }
    }

    /// <summary>
    /// Structure to hold retrieve NewNotifications call results
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "double")]
    [DataContract]
    public class NotificationsResult : NotificationInfo
    {
        /// <summary>
        /// Groups starts empty so a new result can be filled at once. DataContractSerializer runs
        /// no constructor, so Groups deserialized that way stays null when the data has none.
        /// </summary>
        public NotificationsResult()
        {
            Groups = new List<NotificationGroup>();
        }

        [DataMember]
        [JsonProperty]
        public List<NotificationGroup> Groups { get; set; }

        [JsonProperty]
        [DataMember]
        public string ContinuationToken { get; set; }
    }

    /// <summary>
    /// Structure to hold different notification types
    /// </summary>
    [DataContract]
    public class NotificationGroup
    {
        /// <summary>
        /// Json writes EventType directly, while the data-contract serializer skips it and uses
        /// FakeEventType under the name EventType instead.
        /// </summary>
        [IgnoreDataMember]
        [JsonProperty]
        public EnumNotificationType EventType { get; set; }

        [DataMember(Name = "EventType")]
        [JsonIgnore]
        public string FakeEventType
        {
            // Yields the enum member's name rather than its number; a value with no named member
            // comes out as its digits.
            get { return EventType.ToString(); }
            set
            {
                // A null string leaves EventType as it was.
                if (value == null)
                {
                    return;
                }

                EnumNotificationType result;
                // Enum.TryParse is case-sensitive here. A string that matches no member, or
                // differs only in case, leaves EventType unchanged instead of throwing. A numeric
                // string such as "3" parses to that value even when no member has it.
                if (Enum.TryParse(value, out result))
                {
                    EventType = result;
                }
            }
        }


        [JsonProperty]
        [DataMember]
        public DateTime Date { get; set; }

        [DataMember]
        [JsonProperty]
        public bool IsNew { get; set; }

        [DataMember]
        [JsonProperty]
        public int ItemCount { get; set; }


        /// <summary>
        /// Each payload slot is an independent property; nothing in this type ties which slot is
        /// filled to EventType.
        /// </summary>
        [DataMember]
        [JsonProperty]
        public ThankListNotificationItemGroup ThankListMyFeedItem { get; set; }

        [JsonProperty]
        [DataMember]
        public LikeAppListItemNotificationItemGroup LikeAppListItemNotificationItem { get; set; }

        [JsonProperty]
        [DataMember]
        public FollowUserNotificationItem FollowUserNotificationItem { get; set; }

        [JsonProperty]
        [DataMember]
        public FollowAppListNotificationItem FollowAppListNotificationItem { get; set; }

        /// <summary>
        /// This groups the comments by AppList, so that there is an AppList header followed by the comments list
        /// </summary>
        [JsonProperty]
        [DataMember]
        public CommentNotificationItem CommentNotificationItem { get; set; }

        [JsonProperty]
        [DataMember]
        public UserModerationNotificationItem UserModerationNotificationItem { get; set; }

        [JsonProperty]
        [DataMember]
        public AppListModerationNotificationItem AppListModerationNotificationItem { get; set; }
    }

    /// <summary>
    /// Generic NotificationItem, which wraps an object with a Date and an IsNew flag
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1711:IdentifiersShouldNotHaveIncorrectSuffix")]
    [DataContract]
    public class NotificationItem<T>
    {
        [DataMember]
        [JsonProperty]
        public DateTime Date { get; set; }

        [DataMember]
        [JsonProperty]
        public bool IsNew { get; set; }

        /// <summary>
        /// T is unconstrained, so the wrapped value can be a user, a comment, an app list or a
        /// plain object, as the types below use it.
        /// </summary>
        [DataMember]
        [JsonProperty]
        public T Item { get; set; }
    }

    /// <summary>
    /// Structure to server ThankListMyFeedItem
    /// </summary>
    [DataContract]
    public class ThankListNotificationItemGroup
    {
        /// <summary>
        /// Users starts empty, as in the other user-holding groups here, so a new group can be
        /// filled at once.
        /// </summary>
        public ThankListNotificationItemGroup()
        {
            Users = new List<NotificationItem<UserV3>>();
        }

        [DataMember]
        [JsonProperty]
        public AppListV3 AppListThanked { get; set; }

        [DataMember]
        [JsonProperty]
        public List<NotificationItem<UserV3>> Users { get; set; }
    }

    /// <summary>
    /// Structure to hold LikeAppListItem
    /// </summary>
    [DataContract]
    public class LikeAppListItemNotificationItemGroup
    {
        public LikeAppListItemNotificationItemGroup()
        {
            Users = new List<NotificationItem<UserV3>>();
        }

        /// <summary>
        /// The app-list item these users acted on, with each user wrapped to carry a date and a new
        /// flag of its own.
        /// </summary>
        [JsonProperty]
        [DataMember]
        public AppListItemV3 AppListItemThanked { get; set; }

        [DataMember]
        [JsonProperty]
        public List<NotificationItem<UserV3>> Users { get; set; }
    }

    [DataContract]
    public class FollowAppListNotificationItem
    {
        public FollowAppListNotificationItem()
        {
            Users = new List<NotificationItem<UserV3>>();
        }

        [JsonProperty]
        [DataMember]
        public AppListV3 AppListFollowed { get; set; }

        [DataMember]
        [JsonProperty]
        public List<NotificationItem<UserV3>> Users { get; set; }
    }

    /// <summary>
    /// Structure to hold List with comments
    /// </summary>
    [DataContract]
    public class CommentNotificationItem
    {
        /// <summary>
        /// This type has no constructor, unlike the user groups, so Comments stays null until it is
        /// set.
        /// </summary>
        [JsonProperty]
        [DataMember]
        public List<NotificationItem<CommentV3>> Comments { get; set; }

        [JsonProperty]
        [DataMember]
        public AppListItemV3 AppListItem { get; set; }
    }

    [DataContract]
    public class FollowUserNotificationItem
    {
        public FollowUserNotificationItem()
        {
            Users = new List<NotificationItem<UserV3>>();
        }

        /// <summary>
        /// Holds only the users, each dated and flagged new; no followed object is stored in this
        /// type.
        /// </summary>
        [DataMember]
        [JsonProperty]
        public List<NotificationItem<UserV3>> Users { get; set; }
    }

    [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "object")]
    [DataContract]
    public class ModerationNotificationItem<T> : NotificationItem<T>
    {
        /// <summary>
        /// The moderated property's name and value are plain strings, whatever the type of Item.
        /// </summary>
        [DataMember]
        [JsonProperty]
        public string PropertyName { get; set; }

        [DataMember]
        [JsonProperty]
        public string PropertyValue { get; set; }

        /// <summary>
        /// As with EventType, Json writes Status directly and the data-contract serializer uses
        /// FakeStatus under the name Status.
        /// </summary>
        [JsonProperty]
        [IgnoreDataMember]
        public ModerationStatus Status { get; set; }

        [DataMember(Name = "Status")]
        [JsonIgnore]
        public string FakeStatus
        {
            get { return Status.ToString(); }
            set
            {
                // Null input, unknown names and differently cased names all leave Status
                // unchanged, by the same rules as FakeEventType.
                if (value == null)
                {
                    return;
                }

                ModerationStatus result;
                if (Enum.TryParse(value, out result))
                {
                    Status = result;
                }
            }
        }
    }

    [DataContract]
    [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "object")]
    public class UserModerationNotificationItem
    {
        /// <summary>
        /// Because Item is typed as object here, Newtonsoft Json deserializes it into a JObject or
        /// a primitive value, not a model type.
        /// </summary>
        [JsonProperty]
        [DataMember]
        public List<ModerationNotificationItem<object>> Moderations { get; set; }
    }

    [DataContract]
    [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "object")]
    public class AppListModerationNotificationItem
    {
        /// <summary>
        /// Item is typed as AppListV3 here, so the moderated list deserializes fully typed.
        /// </summary>
        [JsonProperty]
        [DataMember]
        public List<ModerationNotificationItem<AppListV3>> Moderations { get; set; }
    }

    public static class PagedList
    {
        /// <summary>
        /// ToList enumerates items once, so a lazy query runs here, and a null items throws
        /// ArgumentNullException. totalCount is stored as given; for example, 3 items with
        /// totalCount 40 yields a page of 3 that reports 40.
        /// </summary>
        public static PagedList<T> ToPagedList<T>(this IEnumerable<T> items, int totalCount)
        {
            return new PagedList<T> { Items = items.ToList(), TotalCount = totalCount };
        }
    }
}
