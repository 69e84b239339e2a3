namespace Valraria.Constants
{
    using global::Valraria.InfraStructure.Utilities;

    /// <summary>
    /// Templates ending in "={0}" are filled with string.Format. Key constants are bare parameter
    /// names.
    /// </summary>
    public class GlobalConstants
    {
        /// <summary>
        /// tells the User changed broadcast receiver that the current user has changed
        /// </summary>
        public const string UserChanged = "user_changed";

        #region Defaults
        /// <summary>
        /// Defines the response content type
        /// </summary>
        public static readonly string ResponseFormatContentType = global::Valraria.InfraStructure.Utilities.Enum.ResponseFormat.json.ToString();

        public const string ValrariaApiMethodKey = "api_method";
        #endregion Defaults

        public const string HttpMethodPost = "POST";
        public const string HttpMethodGet = "GET";

        #region API Parameters

        /// <summary>
        /// Response format (json, php, or xml).
        /// </summary>
        public const string RequestFormat = "format={0}";

        /// <summary>
        /// The user_id to retrieve detailed information on.
        /// </summary>
        public const string UserIDParameter = "user_id={0}";
                
        /// <summary>
        /// The current results page. The default is 1.
        /// </summary>
        public const string PageNumber = "page={0}";

        /// <summary>
        /// How many results per page. Default is 20, and the maximum response you can request is 50.
        /// </summary>
        public const string PerPageNumber = "per_page={0}";

        /// <summary>
        /// Example: string.Format(ParamVideoID, 42) gives "video_id=42".
        /// </summary>
        public const string ParamVideoID = "video_id={0}";

        /// <summary>
        /// The bare name for the same parameter, for places where name and value are passed
        /// separately.
        /// </summary>
        public const string ParamVideoIDKey = "video_id";

        public const string ParamCommentID = "comment_id={0}";

        public const string ParamFullResponse = "full_response={0}";

        public const string ParamSort = "sort={0}";

        public const string ParamClipId = "clip_id={0}";

        /// <summary>
        /// ?section={values of section}
        /// </summary>
        public const string ParamStatSection = "section={0}";


        /// <summary>
        /// The http username parameter
        /// </summary>
        public const string RequestUsername = "username";

        /// <summary>
        /// The http password parameter
        /// </summary>
        public const string RequestPassword = "password";

        /// <summary>
        /// The http permission parameter
        /// </summary>
        public const string RequestPermission = "permission";


        #endregion API Parameters

        #region OAuth
        /// <summary>
        /// No {0} placeholder here; the value goes directly after the "=".
        /// </summary>
        public const string OAuthTokenSecret = "oauth_token_secret=";

        public const string OAuthToken = "oauth_token=";
        #endregion OAuth tags

        #region Response
        /// <summary>
        /// server response is ok, meaning not error
        /// </summary>
        public const string ResponseOk = "ok";

        /// <summary>
        /// server response is fail, meaning it is an error
        /// </summary>
        public const string ResponseFailed = "fail";
        #endregion Responses

        #region Stats
        /// <summary>
        /// Bare keys. ClipId is "clipId" while ParamClipId uses "clip_id", so the two are not
        /// interchangeable.
        /// </summary>
        public const string ClipId = "clipId";

        public const string Section = "section";

        public const string IconsNumber = "iconsNumber";
        #endregion

        #region Sorting
        /// <summary>
        /// Values for ParamSort. Example: string.Format(ParamSort, SortMostPlayed) gives
        /// "sort=most_played".
        /// </summary>
        public const string SortNewest = "newest";

        public const string SortOldest = "oldest";

        public const string SortFeatured = "featured";

        public const string SortMostPlayed = "most_played";

        public const string SortMostCommented = "most_commented";

        public const string SortMostLiked = "most_liked";

        public const string SortAlphabetical = "alphabetical";
        #endregion Sorting
                
        #region Privacy

        /// <summary>
        /// Privacy values. PrivacyHide is the string "disable", and PrivacyPassword shares its text
        /// with RequestPassword.
        /// </summary>
        public const string PrivacyAnybody = "anybody";

        public const string PrivacyNobody = "nobody";

        public const string PrivacyContacts = "contacts";

        public const string PrivacyUsers = "users";

        public const string PrivacyPassword = "password";

        public const string PrivacyHide = "disable";

        #endregion Privacy

        #region Music Hub

        public const string IsFromMusicVideoHubParam = "IsFromMusicVideoHub";

        #endregion
    }
}
