using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Valraria.Constants;
using Valraria.InfraStructure.Utilities;
using Valraria.InfraStructure.Utilities.Enum;

namespace Valraria.InfraStructure.ValrariaApi.Activities
{
    /// <summary>
    /// Builds request URLs for video search, info, statistics, comments, likes, cast and video
    /// editing. Methods with an out fail flag return a message in place of a URL when a required
    /// argument is null or empty.
    /// </summary>
    public class VideoMethods
    {

        #region Constants
        /// <summary>
        /// Default page size for search and subscriptions. The doc comments give 20 as the maximum
        /// there.
        /// </summary>
        private const int videosInPerPage = 20;
        private const int usersInPerPage = 30;
        private const int commentsInPage = 30;
        private const int castInPage = 30;
        private const int myVideosInPage = 30;
        private const string searchMethod = "valraria.videos.search";
        private const string getInfoMethod = "valraria.videos.getInfo";
        private const string getStatisticsMethod = "valraria.videos.statistics";
        private const string videoSubscriptionsMethod = "valraria.videos.getSubscriptions";
        private const string videoGetThumbnailsUrlsMethod = "valraria.videos.getThumbnailUrls";
        private const string videoGetLikers = "valraria.videos.getLikers";
        private const string videoGetSourceFileUrls = "valraria.videos.getSourceFileUrls";

        private const string videoGetComments = "valraria.videos.comments.getList";
        private const string videoSetComment = "valraria.videos.comments.addComment";
        private const string removeComment = "valraria.videos.comments.deleteComment";
        private const string editComment = "valraria.videos.comments.editComment";

        private const string videoGetCast = "valraria.videos.getCast";
        private const string videoGetUploaded = "valraria.videos.getUploaded";

        private const string videoSetLike = "valraria.videos.setLike";
        private const string videoGetLikes = "valraria.videos.getLikes";

        private const string videoSetTitle = "valraria.videos.setTitle";
        private const string videoSetDescription = "valraria.videos.setDescription";
        private const string videoAddTags = "valraria.videos.addTags";
        private const string videoSetPrivacy = "valraria.videos.setPrivacy";
        private const string videoSetLicense = "valraria.videos.setLicense";
        private const string videoAddCast = "valraria.videos.addCast";
        private const string videoRemoveCast = "valraria.videos.removeCast";

        private const string paramQuery = "query={0}";

        private const string paramLike = "like={0}";
        private const string paramComment = "comment_text={0}";
        private const string paramReplyComment = "reply_to_comment_id={0}";

        private const string paramTitle = "title={0}";
        private const string paramDescription = "description={0}";
        private const string paramTags = "tags={0}";
        private const string paramPrivacy = "privacy={0}";
        private const string paramPassword = "password={0}";
        private const string paramUsers = "users={0}";
        private const string paramLicense = "license={0}";
        private const string paramRole = "role={0}";

        #endregion

        #region Query Constants for Appropriate Pivots

        /// <summary>
        /// Search text exposed to the pivots through FeaturedVideosQuery.
        /// </summary>
        private const string featuredVideosQuery = "featured videos";
        /// <summary>
        /// Exposed through Relevant, which the pivots use as a sort value.
        /// </summary>
        private const string relevant = "relevant";

        public static string Relevant
        {
            get { return VideoMethods.relevant; }
        }

        public static string FeaturedVideosQuery
        {
            get { return VideoMethods.featuredVideosQuery; }
        }

        #endregion

        //valraria.videos.search

        /// <summary>
        /// Get videos based upon provided query parameters
        /// </summary>
        /// <param name="fail">To know parameters are provided or not</param>
        /// <param name="query">Query parameter is mandatory. Provide the string to query for, along with
        /// any modifiers you'd like to use (a much more detailed guide of what can be passed to the query
        /// is available here)</param>
        /// <param name="videosPerPage">
        /// This parameter is optional. However the maximum
        /// value that can be provided is 20.</param>
        /// <param name="sort">This parameter is optional. If provided
        /// sorts the videos. The values that can be provided for this parameter, check here</param>
        /// <param name="full">This parameter is optional. Can be used to retrieve detailed video information</param>
        /// <returns>List of hot and trending videos</returns>
        public static string GetVideoSearchUrl(out bool fail, string query, int videosPerPage = videosInPerPage, string sort = null, bool full = false)
        {
            // Only null or empty fails here. A query of only spaces still produces a URL.
            if (string.IsNullOrEmpty(query))
            {
                fail = true;
                return "Query can not be blank";
            }
            fail = false;
            // per_page is always sent, using the default of 20 when the caller gives no value.
            var paramVariables = new Dictionary<string, string>()
                                     {
                                         {"api_method",searchMethod},
                                         {paramQuery,query},
                                         {
                                             "per_page={0}",
                                             videosPerPage.ToString(CultureInfo.InvariantCulture)
                                         }
                                     };
            if (!string.IsNullOrEmpty(sort))
            {
                paramVariables.Add("sort={0}", sort);
            }
            if (full)
            {
                paramVariables.Add("full_response={0}", "1");
            }
            paramVariables.Add("format={0}", GlobalConstants.ResponseFormatContentType);
            
            return BuildRequestUrl.GetRequestUrl(paramVariables, OAuthMessageType.Other, "GET");
        }

        // valraria.videos.getInfo

        /// <summary>
        /// To get the information about the video
        /// </summary>
        /// <param name="fail">To know parameters are provided or not</param>
        /// <param name="videoId">VideoId is a mandatory parameter</param>
        /// <returns>Returns the detailed video information</returns>
        public static string GetVideoInfoUrl(out bool fail, string videoId)
        {
            if (string.IsNullOrEmpty(videoId))
            {
                fail = true;
                return "VideoID can not be blank";
            }
            fail = false;
            var paramVariables = new Dictionary<string, string>()
                                     {
                                         {"api_method",getInfoMethod},
                                         {"video_id={0}",videoId},
                                         {"format={0}",GlobalConstants.ResponseFormatContentType}
                                     };
            return BuildRequestUrl.GetRequestUrl(paramVariables, OAuthMessageType.Other, "GET");
        }

        // valraria.videos.statistics
        /// <summary>
        /// Retrieves statistics for video 
        /// </summary>
        /// <param name="clipId">Mandatory Parameter. Specify the video id</param>
        /// <param name="section">Optional. Specify the section.
        /// If videos are not directly embedded on valraria.com or on user's site using the player widget
        /// provided on their embed settings page, statistics for their camapigns wont be
        /// available and the water mark section wont be correctly identified.
        /// </param>
        /// <returns>Returns statistics for video</returns>
        public static string GetStatisticsUrl(string clipId, string section)
        {
            // Neither argument is required. With both null or empty, the dictionary stays empty
            // and the request carries no clip or section.
            var paramVariables = new Dictionary<string, string>
                                 {
                                 };

            // This method adds no api_method or format key. The Statistics message type is what
            // sets it apart from the other calls.
            if (!string.IsNullOrEmpty(clipId))
            {
                paramVariables.Add("clip_id={0}", clipId);
            }
            if (!string.IsNullOrEmpty(section))
            {
                paramVariables.Add("section={0}", section);
            }

            // The result of this call is discarded. Only the second call's URL is returned.
            BuildRequestUrl.GetRequestUrl(paramVariables, OAuthMessageType.Statistics, "GET");

            return BuildRequestUrl.GetRequestUrl(paramVariables, OAuthMessageType.Statistics, "GET");
        }

        // valraria.videos.getSubscriptions
        /// <summary>
        /// To gets the subscribed channels of the logged in user
        /// </summary>
        /// <param name="fail">To know parameters are provided or not</param>
        /// <param name="userId">This parameter is mandatory and should be the id of user or me</param>
        /// <param name="pageNumber">This parameter is optional.</param>
        /// <param name="videosInPerPage">This parameter is optional. However the maximum value that can
        /// be provided is 20</param>
        /// <param name="sort">This parameter is optional. Check this link to
        /// provided valid sorting parameter</param>
        /// <param name="full">This parameter is optional. Can be used to retrieve detailed information</param>
        /// <returns>List of subscribed videos </returns>
        public static string GetVideoSubscriptionsUrl(out bool fail, string userId, int pageNumber = 1,
                              int videosInPerPage = videosInPerPage, string sort = null,
                              bool full = false)
        {
            // The doc comment says userId can be a user's id or "me"; it is passed through as
            // given.
            if (string.IsNullOrEmpty(userId))
            {
                fail = true;
                return "UserId can not be blank";
            }
            fail = false;
            // Page and per_page are always sent here. sort, full_response and format follow in
            // that order.
            var paramVariables = new Dictionary<string, string>()
                                     {
                                         {"api_method",videoSubscriptionsMethod},
                                         {"user_id={0}",userId},
                                         {
                                             "page={0}",
                                             pageNumber.ToString(CultureInfo.InvariantCulture)
                                         },
                                         {
                                             "per_page={0}",
                                             videosInPerPage.ToString(CultureInfo.InvariantCulture)
                                         },
                                     };

            if (!string.IsNullOrEmpty(sort))
            {
                paramVariables.Add("sort={0}", sort);
            }
            if (full)
            {
                paramVariables.Add("full_response={0}", "1");
            }
            paramVariables.Add("format={0}", GlobalConstants.ResponseFormatContentType);
            return BuildRequestUrl.GetRequestUrl(paramVariables, OAuthMessageType.Other, "GET");
        }

        // valraria.videos.getThumbnailUrls
        /// <summary>
        /// To get URLs for every available thumbnail size of a video
        /// </summary>
        /// <param name="fail">To know parameters are provided or not</param>
        /// <param name="videoId">VideoId is a mandatory parameter</param>
        /// <returns>Returns list of URLs for available thumbnail sizes for a video.</returns>
        public static string GetVideoThumbnailUrls(out bool fail, string videoId)
        {
            if (string.IsNullOrEmpty(videoId))
            {
                fail = true;
                return "VideoId can not be blank";
            }
            fail = false;
            var paramVariables = new Dictionary<string, string>()
                                     {
                                         {"api_method", videoGetThumbnailsUrlsMethod},
                                         {"video_id={0}", videoId},
                                         {"format={0}", GlobalConstants.ResponseFormatContentType}
                                     };
            return BuildRequestUrl.GetRequestUrl(paramVariables, OAuthMessageType.Other, "GET");
        }

        // valraria.videos.getLikers
        /// <summary>
        /// To get list of user who liked for a video
        /// </summary>
        /// <param name="fail">To know parameters are provided or not</param>
        /// <param name="videoId">VideoId is a mandatory parameter</param>
        /// <param name="pageNumber">This parameter is optional.</param>
        /// <param name="usersInPerPage">The maximum value is 30</param>
        /// <returns>List of users who have liked for a video</returns>
        public static string GetVideoLikersUrl(out bool fail, string videoId, int pageNumber = 1,
                                               int usersInPerPage = usersInPerPage)
        {
            if (string.IsNullOrEmpty(videoId))
            {
                fail = true;
                return "VideoId can not be blank";
            }
            fail = false;
            // The doc comment puts the page size limit at 30, which is the default here.
            var paramVariables = new Dictionary<string, string>()
                                     {
                                         {"api_method", videoGetLikers},
                                         {"video_id={0}", videoId},
                                         {
                                             "page={0}",
                                             pageNumber.ToString(CultureInfo.InvariantCulture)
                                         },
                                         {
                                             "per_page={0}",
                                             usersInPerPage.ToString(CultureInfo.InvariantCulture)
                                         },
                                         {"format={0}",GlobalConstants.ResponseFormatContentType}
                                     };
            return BuildRequestUrl.GetRequestUrl(paramVariables, OAuthMessageType.Other, "GET");
        }

        // valraria.videos.getSourceFileUrls
        /// <summary>
        /// To get the URL for downloading the source file uploaded to Valraria for a video that you own.
        /// The URL is temporary and expires after 10 seconds.
        /// </summary>
        /// <param name="fail">To know parameters are provided or not</param>
        /// <param name="videoId">VideoId is a mandatory parameter</param>
        /// <returns>Returns URL for downloading the video sourcefile uploaded to Valraria</returns>
        public static string GetSourceFileUrls(out bool fail, string videoId)
        {
            // The doc comment says the returned source-file link expires after 10 seconds, so it
            // should be used straight away.
            if (string.IsNullOrEmpty(videoId))
            {
                fail = true;
                return "VideoId can not be blank";
            }
            fail = false;
            var paramVariables = new Dictionary<string, string>()
                                     {
                                         {"api_method", videoGetSourceFileUrls},
                                         {"video_id={0}", videoId},
                                         {"format={0}", GlobalConstants.ResponseFormatContentType}
                                     };
            return BuildRequestUrl.GetRequestUrl(paramVariables, OAuthMessageType.Other, "GET");
        }

        // valraria.videos.comments.getList
        /// <summary>
        /// To get comments for a video
        /// </summary>
        /// <param name="fail">To know parameters are provided or not</param>
        /// <param name="videoId">VideoId is a mandatory parameter</param>
        /// <param name="pageNumber">This parameter is optional.</param>
        /// <param name="perPage">This messages in per page. The maximun valueis 30</param>
        /// <returns>List of comments on a video</returns>
        public static string GetVideoCommentsUrl(out bool fail, string videoId, int pageNumber = 1,
                                                 int perPage = commentsInPage)
        {
            if (string.IsNullOrEmpty(videoId))
            {
                fail = true;
                return "VideoId can not be blank";
            }
            fail = false;
            var paramVariables = new Dictionary<string, string>()
                                     {
                                         {"api_method", videoGetComments},
                                         {"video_id={0}", videoId},
                                         {
                                             "page={0}",
                                             pageNumber.ToString(CultureInfo.InvariantCulture)
                                         },
                                         {
                                             "per_page={0}",
                                             perPage.ToString(CultureInfo.InvariantCulture)
                                         },
                                         {"format={0}", GlobalConstants.ResponseFormatContentType}
                                     };
            return BuildRequestUrl.GetRequestUrl(paramVariables, OAuthMessageType.Other, "GET");
        }

        // valraria.videos.comments.addComment
        /// <summary>
        /// To add comment to a video
        /// </summary>
        /// <param name="fail">To know parameters are provided or not</param>
        /// <param name="videoId">VideoId is a mandatory parameter</param>
        /// <param name="comment">Comment Text is a mandatory parameter</param>
        /// <param name="replyToComment">This parameter is optional.</param>
        /// <returns>Returns messages on comment</returns>
        public static string SetVideoComment(out bool fail, string videoId, string comment, int? replyToComment = null)
        {
            // videoId is checked before comment, so when both are blank the message names the
            // video id.
            if (string.IsNullOrEmpty(videoId))
            {
                fail = true;
                return "VideoId can not be blank";
            }
            if (string.IsNullOrEmpty(comment))
            {
                fail = true;
                return "Comment can not be blank";
            }
            fail = false;
            var paramVariables = new Dictionary<string, string>()
                                     {
                                         {"api_method", videoSetComment},
                                         {"video_id={0}", videoId},
                                         {paramComment, comment},
                                         {"format={0}", GlobalConstants.ResponseFormatContentType}
                                     };
            // The reply id is sent only when the nullable has a value, formatted with the
            // invariant culture. Zero still counts as a value and is sent as "0".
            if (replyToComment != null)
            {
                paramVariables.Add(paramReplyComment,
                                   replyToComment.Value.ToString(CultureInfo.InvariantCulture));
            }
            return BuildRequestUrl.GetRequestUrl(paramVariables, OAuthMessageType.Other, "GET");
        }

        // valraria.videos.comments.deleteComment
        /// <summary>
        /// To delete comment on a video
        /// </summary>
        /// <param name="fail">To know parameters are provided or not</param>
        /// <param name="videoId">VideoId is a mandatory parameter</param>
        /// <param name="commentID">Comment is a mandatory parameter</param>
        /// <returns>Returns messages on deleting comment from a video</returns>
        public static string RemoveVideoComment(out bool fail, string videoId, string commentID)
        {
            if (string.IsNullOrEmpty(videoId))
            {
                fail = true;
                return "VideoId can not be blank";
            }
            if (string.IsNullOrEmpty(commentID))
            {
                fail = true;
                return "CommentId can not be blank";
            }
            fail = false;
            // comment_id is listed before video_id. Only the dictionary contents reach
            // BuildRequestUrl, which decides the final order.
            var paramVariables = new Dictionary<string, string>()
                                     {
                                         {"api_method", removeComment},
                                         {"comment_id={0}", commentID},
                                         {"video_id={0}", videoId},
                                         {"format={0}", GlobalConstants.ResponseFormatContentType}
                                     };
            return BuildRequestUrl.GetRequestUrl(paramVariables, OAuthMessageType.Other, "GET");
        }

        // valraria.videos.comments.editComment
        /// <summary>
        /// To edit comment on a video
        /// </summary>
        /// <param name="fail">To know parameters are provided or not</param>
        /// <param name="videoId">VideoId is a mandatory parameter</param>
        /// <param name="commentID">Comment is a mandatory parameter </param>
        /// <param name="comment">Comment is a mandatory parameter</param>
        /// <returns>Returns messages on editing comment on a video</returns>
        public static string EditVideoComment(out bool fail, string videoId, string commentID, string comment)
        {
            // Only videoId and commentID are checked. A null or empty comment text is still put
            // into the request.
            if (string.IsNullOrEmpty(videoId))
            {
                fail = true;
                return "VideoId can not be blank";
            }
            if (string.IsNullOrEmpty(commentID))
            {
                fail = true;
                return "CommentId can not be blank";
            }
            fail = false;
            var paramVariables = new Dictionary<string, string>()
                                     {
                                         {"api_method", editComment},
                                         {"comment_id={0}", commentID},
                                         {"video_id={0}", videoId},
                                         {paramComment, comment},
                                         {"format={0}", GlobalConstants.ResponseFormatContentType}
                                     };
            return BuildRequestUrl.GetRequestUrl(paramVariables, OAuthMessageType.Other, "GET");
        }

        // valraria.videos.getCast
        /// <summary>
        /// To get the list of cast related to a video
        /// </summary>
        /// <param name="fail">To know parameters are provided or not</param>
        /// <param name="videoId">VideoId is a mandatory parameter</param>
        /// <param name="pageNumber">This parameter is optional</param>
        /// <param name="perPage">This message is optional.The maximum value is 30</param>
        /// <returns>List of cast related to a video</returns>
        public static string GetCastUrl(out bool fail, string videoId, int pageNumber = 1, int perPage = castInPage)
        {
            if (string.IsNullOrEmpty(videoId))
            {
                fail = true;
                return "VideoId can not be blank";
            }
            fail = false;
            var paramVariables = new Dictionary<string, string>()
                                     {
                                         {"api_method", videoGetCast},
                                         {"video_id={0}", videoId},
                                         {
                                             "page={0}",
                                             pageNumber.ToString(CultureInfo.InvariantCulture)
                                         },
                                         {
                                             "per_page={0}",
                                             perPage.ToString(CultureInfo.InvariantCulture)
                                         },
                                         {"format={0}", GlobalConstants.ResponseFormatContentType}
                                     };
            return BuildRequestUrl.GetRequestUrl(paramVariables, OAuthMessageType.Other, "GET");
        }

        // valraria.videos.getUploaded
        /// <summary>
        /// To get list of videos ordered by date and time uploaded in descending order
        /// </summary>
        /// <param name="fail">To know parameters are provided or not</param>
        /// <param name="userId">This parameter is mandatory and should be the id of user or me</param>
        /// <param name="full">This parameter is optional. Can be used to retrieve detailed information</param>
        /// <param name="sort">This parameter is optional. Check this link to
        /// provided valid sorting parameter</param>
        /// <param name="pageNumber">This parameter is optional.</param>
        /// <param name="perPage">This parameter is optional.The maximum is 30</param>
        /// <returns>List of videos uploaded with specified user as owner or me</returns>
        public static string GetUploadedVideosUrl(out bool fail, string userId, bool full = false, string sort = null,
                                                  int pageNumber = 1, int perPage = myVideosInPage)
        {
            if (string.IsNullOrEmpty(userId))
            {
                fail = true;
                return "UserId can not be blank";
            }
            fail = false;
            var paramVariables = new Dictionary<string, string>()
                                     {
                                         {"api_method", videoGetUploaded},
                                         {"user_id={0}", userId}
                                     };
            // The optional keys are added in the order full_response then sort, which is the
            // reverse of GetVideoSearchUrl. Any code that depends on key order must account for
            // this.
            if (full)
            {
                paramVariables.Add("full_response={0}", "1");
            }
            if (!string.IsNullOrEmpty(sort))
            {
                paramVariables.Add("sort={0}", sort);
            }
            paramVariables.Add("page={0}", pageNumber.ToString(CultureInfo.InvariantCulture));
            paramVariables.Add("per_page={0}", perPage.ToString(CultureInfo.InvariantCulture));
            paramVariables.Add("format={0}", GlobalConstants.ResponseFormatContentType);
            return BuildRequestUrl.GetRequestUrl(paramVariables, OAuthMessageType.Other, "GET");
        }

        // valraria.videos.getLikes
        /// <summary>
        /// To list videos liked by an user
        /// </summary>
        /// <param name="fail">To know parameters are provided or not</param>
        /// <param name="userId">This parameter is mandatory and should be the id of user or me</param>
        /// <param name="full">This parameter is optional. Can be used to retrieve detailed information</param>
        /// <param name="sort">This parameter is optional. Check this link to
        /// provided valid sorting parameter</param>
        /// <param name="pageNumber">This parameter is optional.</param>
        /// <param name="perPage">This parameter is optional.The maximum is 30</param>
        /// <returns>Returns videos liked by an user</returns>
        public static string GetLikesUrl(out bool fail, string userId, bool full = false, string sort = null,
                                         int pageNumber = 1, int perPage = myVideosInPage)
        {
            if (string.IsNullOrEmpty(userId))
            {
                fail = true;
                return "UserId can not be blank";
            }
            fail = false;
            var paramVariables = new Dictionary<string, string>()
                                     {
                                         {"api_method", videoGetLikes},
                                         {"user_id={0}", userId}
                                     };
            if (full)
            {
                paramVariables.Add("full_response={0}", "1");
            }
            if (!string.IsNullOrEmpty(sort))
            {
                paramVariables.Add("sort={0}", sort);
            }
            paramVariables.Add("page={0}", pageNumber.ToString(CultureInfo.InvariantCulture));
            paramVariables.Add("per_page={0}", perPage.ToString(CultureInfo.InvariantCulture));
            paramVariables.Add("format={0}", GlobalConstants.ResponseFormatContentType);
            return BuildRequestUrl.GetRequestUrl(paramVariables, OAuthMessageType.Other, "GET");
        }

        // valraria.videos.setLike
        /// <summary>
        /// To like and unlike a video
        /// </summary>
        /// <param name="fail">To know parameters are provided or not</param>
        /// <param name="videoId">VideoId is a mandatory parameter</param>
        /// <param name="like">true for like, false for unlike</param>
        /// <returns>Returns messages on like or unlike video</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization",
                                                         "CA1308:NormalizeStringsToUppercase",
                                                         Justification = "Needed in lower case there")]
        public static string SetLikeForVideo(out bool fail, string videoId, bool like)
        {
            // Fails only on a blank videoId. like is a bool, so it always has a value.
            if (string.IsNullOrEmpty(videoId))
            {
                fail = true;
                return "VideoId can not be blank";
            }
            fail = false;
            var paramVariables = new Dictionary<string, string>()
                                     {
                                         {"api_method", videoSetLike},
                                         {"video_id={0}", videoId},
                                         {
                                             paramLike,
                                             like.ToString().ToLower(CultureInfo.InvariantCulture)
                                             },
                                         {"format={0}", GlobalConstants.ResponseFormatContentType}
                                     };
            return BuildRequestUrl.GetRequestUrl(paramVariables, OAuthMessageType.Other, "GET");
        }

        // valraria.videos.setTitle
        public static string SetTitleUrl(string videoId, string title)
        {
            var paramVariables = new Dictionary<string, string>()
                                     {
                                         {"api_method", videoSetTitle},
                                         {"video_id={0}", videoId},
                                         {paramTitle, title},
                                         {"format={0}", GlobalConstants.ResponseFormatContentType}
                                     };
            return BuildRequestUrl.GetRequestUrl(paramVariables, OAuthMessageType.Other, "GET");
        }

        // valraria.videos.setDescription
        public static string SetDescriptionUrl(string videoId, string description)
        {
            var paramVariables = new Dictionary<string, string>()
                                     {
                                         {"api_method", videoSetDescription},
                                         {"video_id={0}", videoId},
                                         {paramDescription, description},
                                         {"format={0}", GlobalConstants.ResponseFormatContentType}
                                     };
            return BuildRequestUrl.GetRequestUrl(paramVariables, OAuthMessageType.Other, "GET");
        }

        //valraria.videos.addTags
        public static string AddTagsUrl(string videoId, string tags)
        {
            var paramVariables = new Dictionary<string, string>()
                                     {
                                         {"api_method", videoAddTags},
                                         {"video_id={0}", videoId},
                                         {paramTags, tags},
                                         {"format={0}", GlobalConstants.ResponseFormatContentType}
                                     };
            return BuildRequestUrl.GetRequestUrl(paramVariables, OAuthMessageType.Other, "GET");
        }

        // valraria.videos.setPrivacy
        public static string SetPrivacyUrl(string videoId, string privacy, string password,
                                           List<string> users)
        {
            // The password and users arguments are ignored for any other privacy value.
            var paramVariables = new Dictionary<string, string>()
                                     {
                                         {"api_method", videoSetPrivacy},
                                         {"video_id={0}", videoId},
                                         {paramPrivacy, privacy},
                                     };

            if (privacy == "password")
            {
                paramVariables.Add(paramPassword, password);
            }
            else if (privacy == "users")
            {
                // Joins the ids with commas. For ["a","b"] the builder holds "a,b," and the
                // trailing comma is then removed, giving "a,b".
                var userList = new StringBuilder();
                // users must not be null when privacy is "users", or the foreach throws a
                // NullReferenceException.
                foreach (string u in users)
                {
                    userList.AppendFormat(CultureInfo.InvariantCulture,"{0},", u);
                }
                // An empty list leaves the builder empty, so nothing is removed and users is sent
                // as an empty string.
                if (userList.Length > 0)
                {
                    userList.Remove(userList.Length - 1, 1);
                }
                paramVariables.Add(paramUsers, userList.ToString());
            }
            paramVariables.Add("format={0}", GlobalConstants.ResponseFormatContentType);
            return BuildRequestUrl.GetRequestUrl(paramVariables, OAuthMessageType.Other, "GET");
        }

        //valraria.videos.setLicense
        public static string SetLicenseUrl(out bool fail, string videoId, string license)
        {
            // One message covers a blank videoId or a blank license.
            if (string.IsNullOrEmpty(videoId) || string.IsNullOrEmpty(license))
            {
                fail = true;
                return "VideoId or license can not be blank";
            }
            fail = false;
            var paramVariables = new Dictionary<string, string>()
                                     {
                                         {"api_method", videoSetLicense},
                                         {"video_id={0}", videoId},
                                         {paramLicense, license},
                                         {"format={0}", GlobalConstants.ResponseFormatContentType}
                                     };
            return BuildRequestUrl.GetRequestUrl(paramVariables, OAuthMessageType.Other, "GET");
        }

        // valraria.videos.addCast
        public static string GetAddCastUrl(out bool fail, string userId, string videoId, string role = null)
        {
            if (string.IsNullOrEmpty(userId) || string.IsNullOrEmpty(videoId))
            {
                fail = true;
                return "UserId and videoId can not be blank";
            }
            fail = false;
            var paramVariables = new Dictionary<string, string>()
                                     {
                                         {"api_method", videoAddCast},
                                         {"user_id={0}", userId},
                                         {"video_id={0}", videoId},
                                     };
            // The role key is added only when a role is given. Otherwise the server default
            // applies.
            if (!string.IsNullOrEmpty(role))
            {
                paramVariables.Add(paramRole, role);
            }
            paramVariables.Add("format={0}", GlobalConstants.ResponseFormatContentType);
            return BuildRequestUrl.GetRequestUrl(paramVariables, OAuthMessageType.Other, "GET");
        }

        // valraria.videos.removeCast
        public static string GetRemoveCastUrl(out bool fail, string userId, string videoId)
        {
            if (string.IsNullOrEmpty(userId) || string.IsNullOrEmpty(videoId))
            {
                fail = true;
                return "UserId and videoId can not be blank";
            }
            fail = false;
            var paramVariables = new Dictionary<string, string>()
                                     {
                                         {"api_method", videoRemoveCast},
                                         {"user_id={0}", userId},
                                         {"video_id={0}", videoId},
                                         {"format={0}", GlobalConstants.ResponseFormatContentType}
                                     };
            return BuildRequestUrl.GetRequestUrl(paramVariables, OAuthMessageType.Other, "GET");
        }
    }
}
