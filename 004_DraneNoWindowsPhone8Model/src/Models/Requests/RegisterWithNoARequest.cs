/*
 * Extends RegisterRequest, so it keeps the email, password hash and profile fields. It adds
 * account data under the NoA prefix: three required values (account id, token and secondary token)
 * and several optional profile strings. It also adds optional paging for followers, followed users
 * and the user feed. Unlike the Facebook and Twitter register requests it has no constructor, so
 * every paging property starts as null.
 */
using DraneNo.WindowsPhone8.Model.REST;

namespace DraneNo.WindowsPhone8.Model.Models.Requests
{
    /// <summary>
    /// Request to created a new user in the DraneNo database
    /// </summary>
    public class RegisterWithNoARequest : RegisterRequest
    {
        [Required]
        public string NoAAccountId
        {
            get;
            set;
        }

        [Optional]
        public string NoAEmailAddress
        {
            get;
            set;
        }

        [Required]
        public string NoAToken
        {
            get;
            set;
        }

        [Optional]
        public string NoAFirstName
        {
            get;
            set;
        }

        [Optional]
        public string NoALastName
        {
            get;
            set;
        }

        [Optional]
        public string NoALanguage
        {
            get;
            set;
        }

        [Optional]
        public string NoACountry
        {
            get;
            set;
        }

        [Optional]
        public string NoAGender
        {
            get;
            set;
        }

        [Optional]
        public string NoASignedInUserName
        {
            get;
            set;
        }

        [Required]
        public string NoASecondaryToken
        {
            get;
            set;
        }

        /// <summary>
        /// These paging values stay null unless a caller sets them; nothing here supplies the 20
        /// and 0 defaults that the other register requests use.
        /// </summary>
        [Optional]
        public int? FollowersPageSize { get; set; }

        [Optional]
        public int? FollowersPageIndex { get; set; }

        [Optional]
        public int? FollowedUsersPageSize { get; set; }

        [Optional]
        public int? FollowedUsersPageIndex { get; set; }

        [Optional]
        public int? UserFeedPageIndex { get; set; }

        [Optional]
        public int? UserFeedPageSize { get; set; }
    }
}
