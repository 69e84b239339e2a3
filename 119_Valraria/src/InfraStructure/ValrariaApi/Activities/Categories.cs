/*
 * Builds request URLs for the category calls of the service's API without sending anything. Each
 * method puts its parameters into a dictionary and passes it to BuildRequestUrl.GetRequestUrl as a
 * GET of message type Other. Most keys are templates such as "category={0}" paired with a value,
 * while "api_method" carries no placeholder. Every method that takes a category id handles a
 * missing id the same way: it sets fail to true and returns the error text instead of a URL, so
 * callers must check fail before using the returned string.
 */
using System.Collections.Generic;
using System.Globalization;
using Valraria.Constants;
using Valraria.InfraStructure.Utilities;
using Valraria.InfraStructure.Utilities.Enum;

namespace Valraria.InfraStructure.ValrariaApi.Activities
{
    public class Categories
    {
        #region Private Constants
        /// <summary>
        /// Default page size for the three related-list methods, so a call that gives no perPage
        /// asks for 50 items.
        /// </summary>
        private const int videosInPerPage = 50;

        private const string getAllMethod = "valraria.categories.getAll";
        private const string getInfoMethod = "valraria.categories.getInfo";
        private const string getRelatedVideosMethod = "valraria.categories.getRelatedVideos";
        private const string getRelatedChannelsMethod = "valraria.categories.getRelatedChannels";
        private const string getRelatedPeopleMethod = "valraria.categories.getRelatedPeople";

        /// <summary>
        /// Key template shared by every call that needs a category; the id passed in becomes its
        /// value.
        /// </summary>
        private const string category_id = "category={0}";

        /// <summary>
        /// Returned in place of a URL, with fail set to true, whenever a category id is null or
        /// empty.
        /// </summary>
        private const string categoryIdMissingText = "CategoryId can not be blank";
        #endregion

        /// <summary>
        /// Takes no input and cannot fail, so it has no fail flag; the request carries only the
        /// method name and the response format.
        /// </summary>
        public static string GetAllUrl()
        {
            var dicParams = new Dictionary<string, string>
                                {
                                    {"api_method", getAllMethod},
                                    {"format={0}", GlobalConstants.ResponseFormatContentType}
                                };

            return BuildRequestUrl.GetRequestUrl(dicParams, OAuthMessageType.Other, "GET");
        }

        public static string GetInfoUrl(out bool fail, string categoryId)
        {
            // Null and empty both count as missing; a string of spaces passes this check and is
            // sent as is.
            if (string.IsNullOrEmpty(categoryId))
            {
                fail = true;
                return categoryIdMissingText;
            }

            fail = false;
            var dicParams = new Dictionary<string, string>
                                {
                                    {"api_method", getInfoMethod},
                                    {category_id, categoryId },
                                    {"format={0}", GlobalConstants.ResponseFormatContentType}
                                };

            return BuildRequestUrl.GetRequestUrl(dicParams, OAuthMessageType.Other, "GET");
        }

        public static string GetRelatedVideosUrl(out bool fail, string categoryId, bool full = false, int pageNumber = 1, int perPage = videosInPerPage)
        {
            if (string.IsNullOrEmpty(categoryId))
            {
                fail = true;
                return categoryIdMissingText;
            }

            fail = false;
            var dicParams = new Dictionary<string, string>
                                {
                                    {"api_method", getRelatedVideosMethod},
                                    {category_id, categoryId}
                                };
            // Only a true value adds the flag; with full false the key is left out rather than
            // sent as 0. For example, GetRelatedVideosUrl(out f, "12", true) yields six entries
            // (api_method, category, full_response, page 1, per_page 50, format), and with full
            // false it yields five.
            if (full)
            {
                dicParams.Add("full_response={0}", "1");
            }

            // Invariant culture keeps the number's text the same under any regional settings;
            // values are not range-checked, so zero or negative pages pass through.
            dicParams.Add("page={0}", pageNumber.ToString(CultureInfo.InvariantCulture));
            dicParams.Add("per_page={0}", perPage.ToString(CultureInfo.InvariantCulture));
            dicParams.Add("format={0}", GlobalConstants.ResponseFormatContentType);

            return BuildRequestUrl.GetRequestUrl(dicParams, OAuthMessageType.Other, "GET");
        }


        /// <summary>
        /// Builds the same parameter set as GetRelatedVideosUrl and differs only in the method
        /// name.
        /// </summary>
        public static string GetRelatedChannelsUrl(out bool fail, string categoryId, bool full = false, int pageNumber = 1, int perPage = videosInPerPage)
        {
            if (string.IsNullOrEmpty(categoryId))
            {
                fail = true;
                return categoryIdMissingText;
            }

            fail = false;
            var dicParams = new Dictionary<string, string>
                                {
                                    {"api_method", getRelatedChannelsMethod},
                                    {category_id, categoryId}
                                };
            if (full)
            {
                dicParams.Add("full_response={0}", "1");
            }

            dicParams.Add("page={0}", pageNumber.ToString(CultureInfo.InvariantCulture));
            dicParams.Add("per_page={0}", perPage.ToString(CultureInfo.InvariantCulture));
            dicParams.Add("format={0}", GlobalConstants.ResponseFormatContentType);

            return BuildRequestUrl.GetRequestUrl(dicParams, OAuthMessageType.Other, "GET");
        }

        /// <summary>
        /// Same shape as the other related-list builders, naming the related-people method.
        /// </summary>
        public static string GetRelatedPeopleUrl(out bool fail, string categoryId, bool full = false, int pageNumber = 1, int perPage = videosInPerPage)
        {
            if (string.IsNullOrEmpty(categoryId))
            {
                fail = true;
                return categoryIdMissingText;
            }

            fail = false;
            var dicParams = new Dictionary<string, string>
                                {
                                    {"api_method", getRelatedPeopleMethod},
                                    {category_id, categoryId}
                                };
            if (full)
            {
                dicParams.Add("full_response={0}", "1");
            }

            dicParams.Add("page={0}", pageNumber.ToString(CultureInfo.InvariantCulture));
            dicParams.Add("per_page={0}", perPage.ToString(CultureInfo.InvariantCulture));
            dicParams.Add("format={0}", GlobalConstants.ResponseFormatContentType);

            return BuildRequestUrl.GetRequestUrl(dicParams, OAuthMessageType.Other, "GET");
        }
    }
}
