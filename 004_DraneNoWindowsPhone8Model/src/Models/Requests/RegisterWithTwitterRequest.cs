/*
 * Personalized registration request built from a Twitter access token and token secret. It also
 * takes an optional password hash and optional paging for the follower and followed-user lists.
 */
using DraneNo.WindowsPhone8.Model.REST;

namespace DraneNo.WindowsPhone8.Model.Models.Requests
{
    public class RegisterWithTwitterRequest : PersonalizedRequest
    {
        [Required]
        public string TwitterAccessToken
        {
            get;
            set;
        }
        [Required]
        public string TwitterAccessTokenSecret
        {
            get;
            set;
        }

        [Optional]
        public string PasswordHash
        {
            get;
            set;
        }

        [Optional]
        public int? FollowersPageSize { get; set; }

        [Optional]
        public int? FollowersPageIndex { get; set; }

        [Optional]
        public int? FollowedUsersPageSize { get; set; }

        [Optional]
        public int? FollowedUsersPageIndex { get; set; }

        #region Ctor

        /// <summary>
        /// Presets both page sizes to 20 and both page indices to 0, the same defaults as
        /// LoginRequest and RegisterWithFacebookRequest; callers can still overwrite them before
        /// sending.
        /// </summary>
        public RegisterWithTwitterRequest()
        {
            FollowersPageSize = 20;
            FollowedUsersPageSize = 20;
            FollowedUsersPageIndex = 0;
            FollowersPageIndex = 0;
        }

        #endregion Ctor
    }
}
