/*
 * Describes one outgoing request: its operation type, URL, HTTP method and message id, plus a
 * transmit counter and a numeric request id that callers may adjust. The constructor fixes type,
 * URL, method and id, which are then read-only through properties, while Counter and RequestId
 * stay settable but ignore negative values.
 */
using System;

namespace Valraria.InfraStructure.Utilities
{
    public class RequestInfo
    {
        string url = String.Empty;
        string messageId = String.Empty;
        RequestType type;
        int transmitCounter;
        int requestId;
        string http = String.Empty;

        /// <summary>
        /// Names the operation a request performs; the constructor stores it and MessageType
        /// returns it unchanged.
        /// </summary>
        public enum RequestType
        {
            AddToWatchLater,
            AddVideoToAlbum,
            AddVideoToChannel,
            AddVideoToGroup,
            GetWatchLater,
            Login,
            Registration,
            Thumbnail,
            FeaturedChannels,
            FeaturedGroups,
            Recents,
            Likes,
            LikedVideo,
            CategoriesAll,
            CategoriesInfo,
            CategoriesRelatedVideos,
            CategoriesRelatedChannels,
            CategoriesRelatedPeople,
            Credits,
            AddCredits,
            RemoveCredits,
            VideoSourceUrl,
            GroupsGetAllMostSubscribed,
            GroupsGetAllMostVideos,
            GroupsGetNewest,
            GroupGetVideos,
            MyVideos,
            MyLikes,
            SearchedVideos,
            PopularVideos,
            VideoInfo,
            RemoveFromWatchLater,
            RemoveVideoFromAlbum,
            RemoveVideoFromGroup,
            RemoveVideoFromChannel,
            ChannelsMostVideos,
            ChannelsMostMembers,
            ChannelsNewest,
            ChannelVideos,
            ChannelInfo,
            AddNewComment,
            RemoveComment,
            EditComment,
            VideoComments,
            PeopleInfo,
            UploadQuota,
            ActivityHappenedToUser,
            ActivityUserDid,
            AlbumsGetAll,
            AlbumGetVideos,
            UploadTicket,
            VerifyUpload,
            CompleteUpload,
            CheckTicket,
            SetTitle,
            SetDescription,
            AddTags,
            SetPrivacy,
            GetContacts,
            SetLicense,
            EchoTest,
            VideoSubscriptions
        }

        /// <summary>
        /// httpMethod defaults to "GET". MessageId ends up null when reqId is omitted, because the
        /// first assignment replaces the String.Empty default before the null check runs.
        /// </summary>
        public RequestInfo(RequestType currentType, string url, string httpMethod = "GET", string reqId = null)
        {
            messageId = reqId;
            type = currentType;
            this.url = url;
            this.http = httpMethod;
            if (reqId != null)
                this.messageId = reqId;
            // The counter is 0 for a new instance, so every request begins with Counter equal to
            // 1.
            transmitCounter++;
        }

        public string Url { get { return url; } }
        public string HttpMethod { get { return http; } }
        public string MessageId { get { return messageId; } }
        public RequestType MessageType { get { return type; } }
        public int Counter 
        {
            get { return transmitCounter; }
            set 
            {
                // Negative values are ignored: setting -1 when the counter holds 3 leaves it at 3.
                if (value >= 0)
                {
                    transmitCounter = value;
                }
            }
        }

        public int RequestId 
        {
            get { return requestId; }
            set
            {
                // Same rule as Counter: a negative id keeps the previous value, which is 0 until
                // first set.
                if (value >= 0)
                {
                    requestId = value;
                }
            }
        }
    }
}
