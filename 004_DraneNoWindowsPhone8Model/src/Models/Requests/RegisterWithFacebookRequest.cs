/*
 * Personalized registration request built from a Facebook token and a chosen username. It also
 * takes an optional password hash and optional paging for the follower and followed-user lists.
 */
using DraneNo.WindowsPhone8.Model.REST;

namespace DraneNo.WindowsPhone8.Model.Models.Requests
{
    public class RegisterWithFacebookRequest : PersonalizedRequest
    {
        /// <summary>
        /// Faceook Token
        /// </summary>
        [Required]
        public string FacebookToken
        {
            get;
            set;
        }

        /// <summary>
        /// Username to create
        /// </summary>
        [Required]
        public string Username
        {
            get;
            set;
        }

        /// <summary>
        /// PasswordHash to create
        /// </summary>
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
        /// LoginRequest. Callers can overwrite these values, or set them to null, before sending.
        /// </summary>
        public RegisterWithFacebookRequest()
        {
            FollowersPageSize = 20;
            FollowedUsersPageSize = 20;
            FollowedUsersPageIndex = 0;
            FollowersPageIndex = 0;
        }

        #endregion Ctor
    }
}
