namespace Valraria.InfraStructure.ValrariaApi.Activities
{
    using System.Collections.Generic;
    using System.Globalization;
    using Valraria.Constants;
    using Valraria.InfraStructure.Utilities;
    using Valraria.InfraStructure.Utilities.Enum;

    /// <summary>
    /// Use this class to implement activity methods.
    /// </summary>
    public class Activity 
    {
        /// <summary>
        /// Default page size for both activity requests.
        /// </summary>
        private const int itemsInPerPage = 50;
        private const string userDidMethod = "valraria.activity.userDid";
        private const string happenedToUserMethod = "valraria.activity.happenedToUser";

        /// <summary>
        /// Method to get the url to get the activities that a user has taken.
        /// </summary>
        /// <param name="fail">True if the operation failed.</param>
        /// <param name="userId">Id of the user whose activities you want to get.</param>
        /// <param name="page">Current page.</param>
        /// <param name="perPage">Number of items per page. 50 is the default.</param>
        /// <returns>Url to call.</returns>
        public static string GetUserDidUrl(out bool fail, string userId, int page = 1, int perPage = itemsInPerPage)
        {
            // On a blank id the method returns an error message instead of a URL, so callers must
            // check fail before using the result.
            if (string.IsNullOrEmpty(userId))
            {
                fail = true;
                return "User ID can not be blank";
            }

            fail = false;

            // Dictionary.Add throws on a duplicate key, so each parameter must be added only once.
            Dictionary<string, string> requestParameters = new Dictionary<string, string>();
            requestParameters.Add("api_method", userDidMethod);
            if (!string.IsNullOrEmpty(userId))
            {
                requestParameters.Add("user_id={0}", userId);
            }

            // Formatted with the invariant culture so the digits and sign do not depend on the
            // phone's regional settings. page and perPage are passed as given, with no range
            // check.
            requestParameters.Add("page={0}", page.ToString(CultureInfo.InvariantCulture));
            requestParameters.Add("per_page={0}", perPage.ToString(CultureInfo.InvariantCulture));
            requestParameters.Add("format={0}", GlobalConstants.ResponseFormatContentType);

            return BuildRequestUrl.GetRequestUrl(requestParameters, OAuthMessageType.Other, "GET");
        }

        /// <summary>
        /// Method to get the url to get the user's activity feed.
        /// </summary>
        /// <param name="fail">True if the operation failed.</param>
        /// <param name="userId">Id of the user whose activities you want to get.</param>
        /// <param name="page">Current page.</param>
        /// <param name="perPage">Number of items per page. 50 is the default.</param>
        /// <returns>Url to call.</returns>
        public static string GetHappenedToUserUrl(out bool fail, string userId, int page = 1, int perPage = itemsInPerPage)
        {
            // On a blank id the method returns an error message instead of a URL, so callers must
            // check fail before using the result.
            if (string.IsNullOrEmpty(userId))
            {
                fail = true;
                return "User ID can not be blank";
            }

            fail = false;

            Dictionary<string, string> requestParameters = new Dictionary<string, string>();
            requestParameters.Add("api_method", happenedToUserMethod);
            if (!string.IsNullOrEmpty(userId))
            {
                requestParameters.Add("user_id={0}", userId);
            }

            // Formatted with the invariant culture so the digits and sign do not depend on the
            // phone's regional settings. page and perPage are passed as given, with no range
            // check.
            requestParameters.Add("page={0}", page.ToString(CultureInfo.InvariantCulture));
            requestParameters.Add("per_page={0}", perPage.ToString(CultureInfo.InvariantCulture));
            requestParameters.Add("format={0}", GlobalConstants.ResponseFormatContentType);

            return BuildRequestUrl.GetRequestUrl(requestParameters, OAuthMessageType.Other, "GET");
        }
    }
}
