/*
 * Builds request URLs for the album and watch-later calls of the Valraria API. Each public static
 * method checks its required identifiers and fills a new dictionary. The dictionary holds an
 * api_method entry set to one of the method-name constants, plus entries whose keys are name={0}
 * patterns. The dictionary is then passed to BuildRequestUrl.GetRequestUrl with
 * OAuthMessageType.Other and GET. Methods with an out bool fail flag return a plain error message
 * instead of a URL when a required id is null or empty, so callers must test fail before using the
 * result. No state is kept between calls.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Resources;
using Valraria.Constants;
using Valraria.InfraStructure.Utilities;
using Valraria.InfraStructure.Utilities.Enum;
using Valraria.Localization;
using Valraria.Resources.Localization;

namespace Valraria.InfraStructure.ValrariaApi.Activities
{
    public class AlbumMethods
    {
        #region Constants

        /// <summary>
        /// Default per_page values: videosInPage for GetWatchLaterVideos, albumsPerPage for GetAll
        /// and videosPerPage for GetVideos. Each is 30 and applies only when the caller omits the
        /// per-page argument.
        /// </summary>
        private const int videosInPage = 30;
        private const int albumsPerPage = 30;
        private const int videosPerPage = 30;

        /// <summary>
        /// Shared key for the album id in GetVideos, AddVideoToAlbum and removeVideoFromAlbum.
        /// </summary>
        private const string paramAlbumId = "album_id={0}";

        /// <summary>
        /// Values for the api_method entry, one per public method below.
        /// </summary>
        private const string addToWatchLater = "valraria.albums.addToWatchLater";
        private const string getWatchLaterVideos = "valraria.albums.getWatchLater";
        private const string removeFromWatchLater = "valraria.albums.removeFromWatchLater";
        private const string getAll = "valraria.albums.getAll";
        private const string getVideos = "valraria.albums.getVideos";
        private const string addVideo = "valraria.albums.addVideo";
        private const string removeVideo = "valraria.albums.removeVideo";

        #endregion

        /// <summary>
        /// A blank videoId sets fail and returns the message text in place of a URL. Otherwise fail
        /// is cleared before building, so the out parameter is assigned on both paths as C#
        /// requires.
        /// </summary>
        public static string AddToWatchLater(out bool fail, string videoId)
        {
            if (string.IsNullOrEmpty(videoId))
            {
                fail = true;
                return "VideoId can not be blank";
            }
            fail = false;
            var paramVariables = new Dictionary<string, string>()
                                     {
                                         {"api_method",addToWatchLater},
                                         {"video_id={0}",videoId},
                                         {"format={0}",GlobalConstants.ResponseFormatContentType}
                                     };
            return BuildRequestUrl.GetRequestUrl(paramVariables, OAuthMessageType.Other, "GET");
        }

        /// <summary>
        /// Takes no id and has no fail flag, so it always returns a URL. Example:
        /// GetWatchLaterVideos(true, 2) adds full_response with "1", page "2", per_page "30" and
        /// the format entry.
        /// </summary>
        public static string GetWatchLaterVideos(bool full = false, int pageNumber = 1, int perPage = videosInPage)
        {
            // Each key is added once; Dictionary.Add throws on a repeated key, so any new optional
            // entry needs a distinct key.
            var paramVariables = new Dictionary<string, string>()
                                     {
                                         {"api_method",getWatchLaterVideos}
                                     };
            if (full)
            {
                paramVariables.Add("full_response={0}", "1");
            }
            // Invariant culture keeps the page and per_page numbers independent of the current
            // culture's formatting.
            paramVariables.Add("page={0}", pageNumber.ToString(CultureInfo.InvariantCulture));
            paramVariables.Add("per_page={0}", perPage.ToString(CultureInfo.InvariantCulture));
            paramVariables.Add("format={0}", GlobalConstants.ResponseFormatContentType);
            return BuildRequestUrl.GetRequestUrl(paramVariables, OAuthMessageType.Other, "GET");
        }

        /// <summary>
        /// Same validation and entries as AddToWatchLater, differing only in the api_method value.
        /// </summary>
        public static string RemoveVideoFromWatchLater(out bool fail, string videoId)
        {
            if (string.IsNullOrEmpty(videoId))
            {
                fail = true;
                return "VideoId can not be blank";
            }
            fail = false;
            var paramVariables = new Dictionary<string, string>()
                                     {
                                         {"api_method",removeFromWatchLater},
                                         {"video_id={0}",videoId},
                                         {"format={0}",GlobalConstants.ResponseFormatContentType}
                                     };
            return BuildRequestUrl.GetRequestUrl(paramVariables, OAuthMessageType.Other, "GET");
        }

        /// <summary>
        /// Needs userId; page and perPage default to 1 and 30. Example: GetAll(out f, "42") yields
        /// api_method, user_id "42", page "1", per_page "30" and format, with fail false.
        /// </summary>
        public static string GetAll(out bool fail, string userId, string sort = null, int page = 1, int perPage = albumsPerPage)
        {
            if (string.IsNullOrEmpty(userId))
            {
                fail = true;
                return "UserId can not be blank";
            }
            fail = false;
            var paramVariables = new Dictionary<string, string>()
                                     {
                                         {"api_method",getAll},
                                         {"user_id={0}",userId}
                                     };
            // A null or empty sort adds no sort entry at all, rather than an empty one.
            if (!string.IsNullOrEmpty(sort))
            {
                paramVariables.Add("sort={0}", sort);
            }
            paramVariables.Add("page={0}", page.ToString(CultureInfo.InvariantCulture));
            paramVariables.Add("per_page={0}", perPage.ToString(CultureInfo.InvariantCulture));
            paramVariables.Add("format={0}", GlobalConstants.ResponseFormatContentType);
            return BuildRequestUrl.GetRequestUrl(paramVariables, OAuthMessageType.Other, "GET");
        }

        /// <summary>
        /// Same shape as GetWatchLaterVideos, but scoped to one album through paramAlbumId, with
        /// albumId required.
        /// </summary>
        public static string GetVideos(out bool fail, string albumId, bool full = false, int page = 1, int perPage = videosPerPage)
        {
            if (string.IsNullOrEmpty(albumId))
            {
                fail = true;
                return "AlbumId can not be blank";
            }
            fail = false;
            var paramVariables = new Dictionary<string, string>()
                                     {
                                         {"api_method",getVideos},
                                         {paramAlbumId,albumId}
                                     };
            // full_response is only added when requested; when full is false the key is absent
            // rather than set to zero.
            if (full)
            {
                paramVariables.Add("full_response={0}", "1");
            }
            paramVariables.Add("page={0}", page.ToString(CultureInfo.InvariantCulture));
            paramVariables.Add("per_page={0}", perPage.ToString(CultureInfo.InvariantCulture));
            paramVariables.Add("format={0}", GlobalConstants.ResponseFormatContentType);
            return BuildRequestUrl.GetRequestUrl(paramVariables, OAuthMessageType.Other, "GET");
        }

        public static string AddVideoToAlbum(out bool fail, string albumId, string videoId)
        {
            // Either id being blank gives one combined message, so fail alone does not tell the
            // caller which id was missing.
            if (string.IsNullOrEmpty(albumId) || string.IsNullOrEmpty(videoId))
            {
                fail = true;
                return "AlbumId and VideoId can not be blank";
            }
            fail = false;
            var paramVariables = new Dictionary<string, string>()
                                     {
                                         {"api_method",addVideo},
                                         {paramAlbumId,albumId},
                                         {"video_id={0}",videoId},
                                         {"format={0}",GlobalConstants.ResponseFormatContentType}
                                     };
            return BuildRequestUrl.GetRequestUrl(paramVariables, OAuthMessageType.Other, "GET");
        }

        /// <summary>
        /// Mirrors AddVideoToAlbum with the removeVideo method name, using the same validation and
        /// entries.
        /// </summary>
        public static string removeVideoFromAlbum(out bool fail, string albumId, string videoId)
        {
            if (string.IsNullOrEmpty(albumId) || string.IsNullOrEmpty(videoId))
            {
                fail = true;
                return "AlbumId and VideoId can not be blank";
            }
            fail = false;
            var paramVariables = new Dictionary<string, string>()
                                     {
                                         {"api_method",removeVideo},
                                         {paramAlbumId,albumId},
                                         {"video_id={0}",videoId},
                                         {"format={0}",GlobalConstants.ResponseFormatContentType}
                                     };
            return BuildRequestUrl.GetRequestUrl(paramVariables, OAuthMessageType.Other, "GET");
        }
    }
}
