/*
 * Turns one notification group into a small set of display fields and stores those fields in
 * binary form. Convert takes the most recent relevant event for the group's type and fills
 * whichever fields that type supports. Write and Read persist the fields in one fixed order, so
 * the two methods must be changed together. A field that Convert leaves null is written as an
 * empty string and comes back from Read as an empty string.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.REST;
using DraneNo.WindowsPhone8.BackgroundTask.MinimalApi;

namespace DraneNo.WindowsPhone8.BackgroundTask.Updaters
{
    /// <summary>
    /// Every property is a plain value with no validation, so Convert alone decides which fields a
    /// given notification type fills.
    /// </summary>
    public class NotificationTileData : IBinarySerializable
    {
        public EnumNotificationType NotificationType { get; set; }
        public int NotificationNum { get; set; }
        public string IconUri { get; set; }
        public string BigMessage { get; set; }
        public string SmallMessage { get; set; }
        public string UserName { get; set; }
        public string TargetName { get; set; }
        public string TimeAgo { get; set; }

        /// <summary>
        /// The layout is two Int32 values (type, number) followed by six length-prefixed strings,
        /// in declaration order. Nulls become empty strings because BinaryWriter.Write(string)
        /// rejects null. The schemaVersion argument is not used.
        /// </summary>
        public void Write(System.IO.BinaryWriter writer, int schemaVersion)
        {
            writer.Write((int)NotificationType);
            writer.Write(NotificationNum);
            writer.Write(IconUri ?? String.Empty);
            writer.Write(BigMessage ?? String.Empty);
            writer.Write(SmallMessage ?? String.Empty);
            writer.Write(UserName ?? String.Empty);
            writer.Write(TargetName ?? String.Empty);
            writer.Write(TimeAgo ?? String.Empty);
        }

        /// <summary>
        /// Reads fields in exactly the order Write emits them. Reordering either method silently
        /// shifts every later field. The schemaVersion argument is neither read nor changed.
        /// </summary>
        public void Read(System.IO.BinaryReader reader, ref int schemaVersion)
        {
            NotificationType = (EnumNotificationType)reader.ReadInt32();
            NotificationNum = reader.ReadInt32();
            IconUri = reader.ReadString();
            BigMessage = reader.ReadString();
            SmallMessage = reader.ReadString();
            UserName = reader.ReadString();
            TargetName = reader.ReadString();
            TimeAgo = reader.ReadString();
        }  

        /// <summary>
        /// Returns null only for a null group. Otherwise it returns a result that always carries
        /// the group's type and the caller's number, even when no event qualifies.
        /// </summary>
        public static async Task<NotificationTileData> Convert(NotificationGroup notificationGroup, int notificationNum)
        {
            if (notificationGroup == null) return null;
            var result = new NotificationTileData { NotificationType = notificationGroup.EventType, NotificationNum = notificationNum };

            switch (notificationGroup.EventType)
            {
                case EnumNotificationType.FollowAppList:
                case EnumNotificationType.ThankList:
                    // Both list cases share one path. The flag picks which sub-item supplies the
                    // list and its user entries.
                    bool isFollowAppList = notificationGroup.EventType == EnumNotificationType.FollowAppList;

                    var targetList = isFollowAppList ? notificationGroup.FollowAppListNotificationItem.AppListFollowed :
                                                   notificationGroup.ThankListMyFeedItem.AppListThanked;
                    // Sorting by Date descending and taking the first entry selects the newest
                    // user. For example, entries dated day 3 and day 7 yield the day 7 entry. An
                    // empty list yields null, so UserName, IconUri and TimeAgo stay unset.
                    var notificationItem = (isFollowAppList ? notificationGroup.FollowAppListNotificationItem.Users :
                                                          notificationGroup.ThankListMyFeedItem.Users)
                                           .OrderByDescending(user => user.Date)
                                           .FirstOrDefault();
                    if (notificationItem != null)
                    {
                        if (notificationItem.Item != null)
                        {
                            result.UserName = notificationItem.Item.DisplayName;
                            if (notificationItem.Item.Avatar != null)
                            {
                                result.IconUri = notificationItem.Item.Avatar.Url;
                            }
                        }                       
                        // TimeAgo is set from the entry's Date even when the entry has no user
                        // Item.
                        result.TimeAgo = DraneNo.WindowsPhone8.Model.PartialClasses.TimeAgo.Get(notificationItem.Date);
                    }

                    // The target title is filled whether or not any user entry was found.
                    if (targetList != null)
                        result.TargetName = targetList.Title;           
                    break;

                case EnumNotificationType.FollowUser:
                    var notification =
                    notificationGroup.FollowUserNotificationItem.Users.OrderByDescending(user => user.Date)
                       .FirstOrDefault();
                    if (notification == null) break;
                    if (notification.Item != null)
                    {
                        // For a follow, the follower is both the user and the target, so UserName
                        // and TargetName get the same display name.
                        result.UserName = notification.Item.DisplayName;

                        if (notification.Item.Avatar != null)
                        {
                            result.IconUri = notification.Item.Avatar.Url;
                        }

                        result.TargetName = notification.Item.DisplayName;

                    }
                    result.TimeAgo = DraneNo.WindowsPhone8.Model.PartialClasses.TimeAgo.Get(notification.Date);
                    break;

                case EnumNotificationType.Comment:
                    if (notificationGroup.CommentNotificationItem.Comments == null) break;

                    // Entries with a null Item are filtered out first, because the sort key reads
                    // Item.DateCreated. The newest remaining comment wins.
                    var notificationEvent = notificationGroup.CommentNotificationItem.Comments.Where(c => c.Item != null).OrderByDescending(c => c.Item.DateCreated)
                        .FirstOrDefault();
                    if (notificationEvent == null) break;

                    var comment = notificationEvent.Item;
                    if (comment == null) break;
                    if (comment.Sender != null && comment.Sender.Avatar != null)
                        result.IconUri = comment.Sender.Avatar.Url;
                  
                    // The comment text becomes the large message. For sender X on list Y, the
                    // small message below becomes "X on Y", and it is set only when both sender
                    // and list item exist.
                    result.BigMessage = comment.Text;
                    if (comment.Sender != null && notificationGroup.CommentNotificationItem.AppListItem != null)
                        result.SmallMessage = comment.Sender.DisplayName + " on " + notificationGroup.CommentNotificationItem.AppListItem.AppListTitle;
                    break;

                case EnumNotificationType.AppListItemLiked:
                    if (notificationGroup.LikeAppListItemNotificationItem == null ||
                        notificationGroup.LikeAppListItemNotificationItem.Users == null) break;

                    var likeNotificationEvent = notificationGroup.LikeAppListItemNotificationItem.Users.OrderByDescending(user => user.Date)
                                                                                .FirstOrDefault();
                    // appName starts empty, so this case always assigns TargetName, as an empty
                    // string when the application is missing. In the other cases TargetName can
                    // remain null.
                    var appName = String.Empty;
                    if (notificationGroup.LikeAppListItemNotificationItem.AppListItemThanked != null &&
                        notificationGroup.LikeAppListItemNotificationItem.AppListItemThanked.Application != null)
                    {
                        appName = notificationGroup.LikeAppListItemNotificationItem.AppListItemThanked.Application.Title;
                    }

                    if (likeNotificationEvent != null)
                    {
                        var userItem = likeNotificationEvent.Item;
                        if (userItem != null)
                        {
                            result.UserName = userItem.DisplayName;

                            if (userItem.Avatar != null)
                            {
                                result.IconUri = userItem.Avatar.Url;
                            }

                            // Unlike the list cases, TimeAgo here is set only when the newest like
                            // has a user Item.
                            result.TimeAgo = DraneNo.WindowsPhone8.Model.PartialClasses.TimeAgo.Get(likeNotificationEvent.Date);
                        }
                    }

                    result.TargetName = appName;                    
                    break;

                case EnumNotificationType.UserModeration:
                    if (notificationGroup.UserModerationNotificationItem.Moderations == null) break;
                    // Only Accepted or Rejected moderations count; entries with any other status
                    // are ignored. The newest counted entry is used.
                    var userModeration =
                        notificationGroup.UserModerationNotificationItem.Moderations
                        .Where(m => m.Status == ModerationStatus.Accepted || m.Status == ModerationStatus.Rejected)
                        .OrderByDescending(m => m.Date)
                        .FirstOrDefault();

                    if (userModeration == null) break;
                    result.TimeAgo = DraneNo.WindowsPhone8.Model.PartialClasses.TimeAgo.Get(userModeration.Date);
                    // The icon is a relative asset path chosen by status, not a remote avatar URL.
                    result.IconUri = userModeration.Status == ModerationStatus.Accepted
                        ? "Assets\\Images\\moderation_approved.png" : "Assets\\Images\\moderation_rejected.png";
                    break;

                case EnumNotificationType.AppListModeration:
                    if (notificationGroup.AppListModerationNotificationItem.Moderations == null) break;
                    // Same selection as user moderation: only Accepted or Rejected entries count,
                    // and the newest one is used.
                    var applModeration =
                        notificationGroup.AppListModerationNotificationItem.Moderations
                        .Where(m => m.Status == ModerationStatus.Accepted || m.Status == ModerationStatus.Rejected)
                        .OrderByDescending(m => m.Date)
                        .FirstOrDefault();
                    if (applModeration == null) break;

                    result.TimeAgo = DraneNo.WindowsPhone8.Model.PartialClasses.TimeAgo.Get(applModeration.Date);
                    result.IconUri = applModeration.Status == ModerationStatus.Accepted
                        ? "Assets\\Images\\moderation_approved.png" : "Assets\\Images\\moderation_rejected.png";
                    // Only list moderation names a target. User moderation leaves TargetName unset.
                    if (applModeration.Item != null)
                        result.TargetName = applModeration.Item.Title;                   
                    break;
                // Unknown yields a result holding only the type and number.
                case EnumNotificationType.Unknown:
                    break;
                // Any enum value without a case here throws, so a new notification type needs its
                // own case before it can be converted.
                default:
                  throw new ArgumentOutOfRangeException();
            }
            // Fields no case assigned remain null here. Write later stores them as empty strings.
            return result;
        }
    }
}
