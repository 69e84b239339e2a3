using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Telnezo.Api.Model
{
    /// <summary>A user as the service shows them to the signed-in user, with what may be done with them.</summary>
    [DataContract]
    public class UserCard
    {
        [DataMember(Name = "id")]
        public string Id { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "displayName")]
        public string DisplayName { get; set; }

        [DataMember(Name = "avatarUrl")]
        public string AvatarUrl { get; set; }

        [DataMember(Name = "largeAvatarUrl")]
        public string LargeAvatarUrl { get; set; }

        [DataMember(Name = "likes")]
        public int Likes { get; set; }

        [DataMember(Name = "followees")]
        public int Followees { get; set; }

        [DataMember(Name = "followers")]
        public int Followers { get; set; }

        [DataMember(Name = "movies")]
        public int Movies { get; set; }

        [DataMember(Name = "isFollowed")]
        public bool IsFollowedByLoggedInUser { get; set; }

        [DataMember(Name = "isBlocked")]
        public bool IsBlockedByLoggedInUser { get; set; }

        [DataMember(Name = "observer")]
        public UserCardObserver Observer { get; set; }

        [DataMember(Name = "operations")]
        public Dictionary<string, Operation> Operations { get; set; }
    }
}
