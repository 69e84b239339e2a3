/*
 * Login request carrying a username and password hash, plus optional paging for the follower and
 * followed-user lists. The constructor presets each page size to 20 and each page index to 0.
 */
using DraneNo.WindowsPhone8.Model.REST;

namespace DraneNo.WindowsPhone8.Model.Models.Requests
{
    public class LoginRequest : RequestBaseV3
    {
        /// <summary>
        /// Username of the person to login
        /// </summary>
        [Required]
        public string Username { get; set; }
        /// <summary>
        /// Password (Hash)
        /// </summary>
        [Required]
        public string PasswordHash { get; set; }

        [Optional]
        public int? FollowersPageSize { get; set; }

        [Optional]
        public int? FollowersPageIndex { get; set; }

        [Optional]
        public int? FollowedUsersPageSize { get; set; }

        [Optional]
        public int? FollowedUsersPageIndex { get; set; }

        #region Ctor

        public LoginRequest()
        {
            // These defaults hold only until a caller assigns the properties; because they are
            // nullable, a caller can also set them back to null.
            FollowersPageSize = 20;
            FollowedUsersPageSize = 20;
            FollowedUsersPageIndex = 0;
            FollowersPageIndex = 0;
        }

        #endregion Ctor
    }
}
