/*
 * Builds GET request URLs for the group calls of the API: listing groups, listing a group's
 * videos, and adding or removing a video. Each builder fills a dictionary whose first entry maps
 * "api_method" to the method name, and whose other keys hold a parameter pattern such as page={0}
 * paired with its raw value. Each builder then passes the dictionary to
 * BuildRequestUrl.GetRequestUrl with OAuthMessageType.Other and "GET". The three video builders
 * check their ids first and report bad input through an out flag.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Valraria.Constants;
using Valraria.InfraStructure.Utilities;
using Valraria.InfraStructure.Utilities.Enum;

namespace Valraria.InfraStructure.ValrariaApi.Activities
{
    public class Groups
    {

        #region Create Request Url Methods

        private const string getAll = "valraria.groups.getAll";
        /// <summary>
        /// With the defaults, the request asks for page 1 with 10 groups per page. Both numbers are
        /// written with the invariant culture, so their digits do not depend on the current locale.
        /// The sort and user_id entries are added only when their values are non-empty, so passing
        /// null or "" leaves them out of the request. The format entry is always added last.
        /// </summary>
        public static string GetAllGroupsUrl(int page = 1, int groupsPerPage = groupsInPerPage, string sort = null, string userId = null)
        {

            Dictionary<string, string> parameterDictionary = new Dictionary<string, string>();
            parameterDictionary.Add("api_method", getAll);
            parameterDictionary.Add("page={0}", page.ToString(CultureInfo.InvariantCulture));
            parameterDictionary.Add("per_page={0}", groupsPerPage.ToString(CultureInfo.InvariantCulture));
            if (!string.IsNullOrEmpty(sort))
            {
                parameterDictionary.Add("sort={0}", sort);
            }
            if (!string.IsNullOrEmpty(userId))
            {
                parameterDictionary.Add("user_id={0}", userId);
            }
            parameterDictionary.Add("format={0}", GlobalConstants.ResponseFormatContentType);
            return BuildRequestUrl.GetRequestUrl(parameterDictionary, OAuthMessageType.Other, "GET");
        }
        /// <summary>
        /// These four properties return fixed sort strings, for example most_videos from
        /// MostVideosSort, for callers to pass as a sort argument.
        /// </summary>
        public static string MostVideosSort
        {
            get { return mostVideos; }

        }
        public static string MostSubscribedSort
        {
            get { return mostSubscribed; }

        }
        public static string MostRecentlyUpdatedSort
        {
            get { return mostRecentlyUpdated; }

        }
        public static string RandomSort
        {
            get { return random; }

        }

        private const string getGroupVideos = "valraria.groups.getVideos";
        /// <summary>
        /// Key pattern shared by the three builders that take a group id.
        /// </summary>
        private const string groupIDParameter = "group_id={0}";
        /// <summary>
        /// Default page number for GetGroupVideosUrl.
        /// </summary>
        private const int pageNumber = 1;
        /// <summary>
        /// Default page size for GetAllGroupsUrl.
        /// </summary>
        private const int groupsInPerPage = 10;
        /// <summary>
        /// Default page size for GetGroupVideosUrl.
        /// </summary>
        private const int videosInPerPage = 30;
        private const string mostVideos = "most_videos";
        private const string mostSubscribed = "most_subscribed";
        private const string mostRecentlyUpdated = "most_recently_updated";
        private const string random = "random";
        /// <summary>
        /// If groupId is null or empty, fail is set to true and the method returns an error message
        /// in place of a URL, so callers must check fail before using the result. Otherwise the
        /// defaults request page 1 with 30 videos per page.
        /// </summary>
        public static string GetGroupVideosUrl(out bool fail, string groupId,
            bool full = false, string sort = null, int page = pageNumber, int perPage = videosInPerPage)
        {
            if (string.IsNullOrEmpty(groupId))
            {
                fail = true;
                return "GroupId can not be blank";
            }

            fail = false;
            Dictionary<string, string> parameterDictionary = new Dictionary<string, string>();
            parameterDictionary.Add("api_method", getGroupVideos);
            if (!string.IsNullOrEmpty(groupId))
            {
                parameterDictionary.Add(groupIDParameter, groupId);
            }
            // full_response=1 is added only when full is true. When full is false, the parameter
            // is left out entirely rather than sent as 0.
            if (full)
            {
                parameterDictionary.Add("full_response={0}", "1");
            }
            if (!string.IsNullOrEmpty(sort))
            {
                parameterDictionary.Add("sort={0}", sort);
            }
            parameterDictionary.Add("page={0}", page.ToString(CultureInfo.InvariantCulture));
            parameterDictionary.Add("per_page={0}", perPage.ToString(CultureInfo.InvariantCulture));
            parameterDictionary.Add("format={0}", GlobalConstants.ResponseFormatContentType);
            return BuildRequestUrl.GetRequestUrl(parameterDictionary, OAuthMessageType.Other, "GET");
        }

        #region Add Remove Video to/from Group
        private const string addVideo = "valraria.groups.addVideo";
        private const string removeVideo = "valraria.groups.removeVideo";
        /// <summary>
        /// Either id being null or empty sets fail and returns a message instead of a URL. This
        /// request carries no paging or sort parameters.
        /// </summary>
        public static string AddVideoToGroup(out bool fail, string groupId, string videoId)
        {
            if (string.IsNullOrEmpty(groupId) || string.IsNullOrEmpty(videoId))
            {
                fail = true;
                return "GroupId and VideoId can not be blank";
            }

            fail = false;


            Dictionary<string, string> parameterDictionary = new Dictionary<string, string>
                                                 {
                                                     {"api_method", addVideo},
                                                     {groupIDParameter, groupId},
                                                     {"video_id={0}", videoId},
                                                     {"format={0}", GlobalConstants.ResponseFormatContentType},
                                                 };
            return BuildRequestUrl.GetRequestUrl(parameterDictionary, OAuthMessageType.Other, "GET");
        }

        /// <summary>
        /// Works the same way as AddVideoToGroup and takes the same checks and parameters. The only
        /// difference is that it sends the removeVideo method name.
        /// </summary>
        public static String removeVideoFromGroup(out bool fail, string groupId, string videoId)
        {
            if (string.IsNullOrEmpty(groupId) || string.IsNullOrEmpty(videoId))
            {
                fail = true;
                return "GroupId and VideoId can not be blank";
            }

            fail = false;


            Dictionary<string, string> parameterDictionary = new Dictionary<string, string>
                                                 {
                                                     {"api_method", removeVideo},
                                                     {groupIDParameter, groupId},
                                                     {"video_id={0}", videoId},
                                                     {"format={0}", GlobalConstants.ResponseFormatContentType},
                                                 };
            return BuildRequestUrl.GetRequestUrl(parameterDictionary, OAuthMessageType.Other, "GET");
        }
        #endregion


        #endregion
    }
}
