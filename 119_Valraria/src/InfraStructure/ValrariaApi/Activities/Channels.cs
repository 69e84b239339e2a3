/*
 * Builds request URLs for the channel calls of the service's API in the same way as the category
 * builders. Parameters go into a dictionary of "name={0}" templates and values, which is passed to
 * BuildRequestUrl.GetRequestUrl as a GET of message type Other. Listing channels needs no ids. The
 * per-channel methods require ids and report a blank one through an out fail flag, returning a
 * message instead of a URL. The featured list is the exception: it returns a fixed address mapped
 * through ServiceAddress and has no parameters at all.
 */
using System.Collections.Generic;
using System.Globalization;
using Valraria.Constants;
using Valraria.InfraStructure.Utilities;
using Valraria.InfraStructure.Utilities.Enum;

namespace Valraria.InfraStructure.ValrariaApi.Activities
{
    public class Channels
    {
        #region Private Constants

        /// <summary>
        /// Both defaults are 30 here, unlike the 50 used for category lists, and they are separate
        /// constants so either can change alone.
        /// </summary>
        private const int channelsInPerPage = 30;
        private const int videosInPerPage = 30;

        private const string getAllMethod = "valraria.channels.getAll";
        private const string getVideosMethod = "valraria.channels.getVideos";
        private const string getInfoMethod = "valraria.channels.getInfo";
        private const string addVideoMethod = "valraria.channels.addVideo";
        private const string removeVideoMethod = "valraria.channels.removeVideo";
        /// <summary>
        /// A full address of a JSON resource rather than an API method name, used only by
        /// GetFeaturedChannelsUrl.
        /// </summary>
        private const string featuredUrl = "http://valraria.com/api/v2/featured.json";

        private const string paramChannelId = "channel_id={0}";

        /// <summary>
        /// Sort keywords; GetAllUrl does not check its sort argument against them, so any non-empty
        /// string is sent.
        /// </summary>
        private const string mostVideos = "most_videos";
        private const string mostSubscribed = "most_subscribed";
        private const string mostRecentlyUpdated = "most_recently_updated";
        #endregion

        /// <summary>
        /// Read-only public access to the sort keywords, which stay private constants.
        /// </summary>
        static public string MostVideos
        {
            get { return mostVideos; }
        }

        static public string MostSubscribed
        {
            get { return mostSubscribed; }
        }

        static public string MostRecentlyUpdated
        {
            get { return mostRecentlyUpdated; }
        }

        

        /// <summary>
        /// Builds no parameters and does not go through BuildRequestUrl; the result is whatever
        /// ServiceAddress.Map makes of the fixed address.
        /// </summary>
        public static string GetFeaturedChannelsUrl()
        {
            return Valraria.Client.Helpers.ServiceAddress.Map(featuredUrl);
        }

        public static string GetAllUrl(string sort = null, string userId = null, int pageNumber = 1, int perPage = channelsInPerPage)
        {
            var dicParams = new Dictionary<string, string>
                                {
                                    {"api_method", getAllMethod}                                    
                                };

            // A null or empty sort or userId leaves its key out, so GetAllUrl() with no arguments
            // sends only the method name, page 1, per_page 30 and the format.
            if (!string.IsNullOrEmpty(sort))
            {
                dicParams.Add("sort={0}", sort);
            }

            if (!string.IsNullOrEmpty(userId))
            {
                dicParams.Add("user_id={0}", userId);
            }

            dicParams.Add("page={0}", pageNumber.ToString(CultureInfo.InvariantCulture));
            dicParams.Add("per_page={0}", perPage.ToString(CultureInfo.InvariantCulture));
            dicParams.Add("format={0}", GlobalConstants.ResponseFormatContentType);

            return BuildRequestUrl.GetRequestUrl(dicParams, OAuthMessageType.Other, "GET");
        }

        /// <summary>
        /// Unlike the category methods, the blank-id messages here are inline literals rather than
        /// a shared constant.
        /// </summary>
        public static string GetVideosUrl(out bool fail, string channelId, bool full = false, int pageNumber = 1, int perPage = videosInPerPage)
        {
            if (string.IsNullOrEmpty(channelId))
            {
                fail = true;
                return "ChannelId can not be blank";
            }
            fail = false;
            
            var dicParams = new Dictionary<string, string>
                                {
                                    {"api_method", getVideosMethod},
                                    {paramChannelId, channelId}
                                };
            // Adds full_response=1 only when full is true; otherwise the key is absent.
            if (full)
            {
                dicParams.Add("full_response={0}", "1");
            }

            dicParams.Add("page={0}", pageNumber.ToString(CultureInfo.InvariantCulture));
            dicParams.Add("per_page={0}", perPage.ToString(CultureInfo.InvariantCulture));
            dicParams.Add("format={0}", GlobalConstants.ResponseFormatContentType);

            return BuildRequestUrl.GetRequestUrl(dicParams, OAuthMessageType.Other, "GET");
        }

        public static string GetInfoUrl(out bool fail, string channelId)
        {
            if (string.IsNullOrEmpty(channelId))
            {
                fail = true;
                return "ChannelId can not be blank";
            }

            fail = false;
            var dicParams = new Dictionary<string, string>
                                {
                                    {"api_method", getInfoMethod},
                                    {paramChannelId, channelId},
                                    {"format={0}", GlobalConstants.ResponseFormatContentType}
                                };

            return BuildRequestUrl.GetRequestUrl(dicParams, OAuthMessageType.Other, "GET");
        }

        /// <summary>
        /// Both ids are required, and if either is null or empty nothing is built. The request is
        /// still built as a GET, like the read-only calls.
        /// </summary>
        public static string AddVideoToChannel(out bool fail, string channelId, string videoId)
        {
            if (string.IsNullOrEmpty(channelId) || string.IsNullOrEmpty(videoId))
            {
                fail = true;
                return "ChannelId and VideoId can not be blank";
            }
            
            fail = false;

            var dicParams = new Dictionary<string, string>
                                {
                                    {"api_method", addVideoMethod},
                                    {paramChannelId, channelId},
                                    {"video_id={0}", videoId},
                                    {"format={0}", GlobalConstants.ResponseFormatContentType}
                                };

            return BuildRequestUrl.GetRequestUrl(dicParams, OAuthMessageType.Other, "GET");
        }

        /// <summary>
        /// Mirrors AddVideoToChannel with the remove method name and the same validation.
        /// </summary>
        public static string RemoveVideoFromChannel(out bool fail, string channelId, string videoId)
        {
            if (string.IsNullOrEmpty(channelId) || string.IsNullOrEmpty(videoId))
            {
                fail = true;
                return "ChannelId and VideoId can not be blank";
            }

            fail = false;

            var dicParams = new Dictionary<string, string>
                                {
                                    {"api_method", removeVideoMethod},
                                    {paramChannelId, channelId},
                                    {"video_id={0}", videoId},
                                    {"format={0}", GlobalConstants.ResponseFormatContentType}
                                };

            return BuildRequestUrl.GetRequestUrl(dicParams, OAuthMessageType.Other, "GET");
        }
    }
}
