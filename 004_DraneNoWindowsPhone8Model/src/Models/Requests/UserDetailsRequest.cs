/*
 * Personalized request for a user's details. It holds page size and index pairs for followed
 * lists, followers, followed users, owned lists, the activity stream and the user feed.
 */
using System;
using DraneNo.WindowsPhone8.Model.REST;
using Newtonsoft.Json;

namespace DraneNo.WindowsPhone8.Model.Models.Requests
{
    public class UserDetailsRequest : PersonalizedRequest
    {
        [JsonProperty]
        [Optional]
        public Guid? UserId { get; set; }

        [JsonProperty]
        public int? FollowedListPageSize { get; set; }


        [JsonProperty]
        public int? FollowedListPageIndex { get; set; }

        [JsonProperty]
        public int? FollowersPageSize { get; set; }

        [JsonProperty]
        public int? FollowersPageIndex { get; set; }

        [JsonProperty]
        public int? FollowedUsersPageSize { get; set; }

        [JsonProperty]
        public int? FollowedUsersPageIndex { get; set; }

        [JsonProperty]
        public int? OwnedListPageSize { get; set; }

        [JsonProperty]
        public int? OwnedListPageIndex { get; set; }
        
        /// <summary>
        /// Activity stream paging is non-nullable and gets no constructor default, so both values
        /// start at 0 unless a caller sets them.
        /// </summary>
        [JsonProperty]
        [Required]
        public int ActivityStreamPageIndex { get; set; }

        [JsonProperty]
        [Required]
        public int ActivityStreamPageSize { get; set; }

        [Optional]
        public int? UserFeedPageIndex { get; set; }

        [Optional]
        public int? UserFeedPageSize { get; set; }

        /// <summary>
        /// Gives four of the six paging pairs a size of 20 and an index of 0; activity stream and
        /// user feed paging are left untouched.
        /// </summary>
        public UserDetailsRequest()
        {
            FollowersPageSize = 20;
            FollowedUsersPageSize = 20;
            FollowedListPageSize = 20;
            OwnedListPageSize = 20;
            FollowedListPageIndex = 0;
            FollowedUsersPageIndex = 0;
            FollowersPageIndex = 0;
            OwnedListPageIndex = 0;
        }
    }
}
