using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Telnezo.Api.Model
{
    /// <summary>
    /// A notification of what a user did: its type (an ActivityTypes name), when, and the details of that type.
    /// </summary>
    [DataContract]
    public class Activity
    {
        [DataMember(Name = "type")]
        public string ActivityType { get; set; }

        [DataMember(Name = "timestamp")]
        public string Timestamp { get; set; }

        [DataMember(Name = "details")]
        public ActivityDetails Details { get; set; }
    }

    /// <summary>The details of an activity; only the one of its type is filled.</summary>
    [DataContract]
    public class ActivityDetails
    {
        [DataMember(Name = "comment")]
        public ActivityDetail ActivityComment { get; set; }

        [DataMember(Name = "failedSource")]
        public ActivityDetail FailedSource { get; set; }

        [DataMember(Name = "followed")]
        public ActivityDetail Followed { get; set; }

        [DataMember(Name = "likedMovie")]
        public ActivityDetail LikedMovie { get; set; }

        [DataMember(Name = "movie")]
        public ActivityDetail ActivityMovie { get; set; }

        [DataMember(Name = "upload")]
        public ActivityDetail Upload { get; set; }

        [DataMember(Name = "newFollower")]
        public ActivityDetail NewFollower { get; set; }

        [DataMember(Name = "wasCommentedOn")]
        public ActivityDetail WasCommentedOn { get; set; }

        [DataMember(Name = "shared")]
        public ActivityDetail Shared { get; set; }

        [DataMember(Name = "wasShared")]
        public ActivityDetail WasShared { get; set; }

        [DataMember(Name = "movieWasLiked")]
        public ActivityDetail MovieWasLiked { get; set; }
    }

    /// <summary>Who did it to whom, on which movie.</summary>
    [DataContract]
    public class ActivityDetail
    {
        [DataMember(Name = "id")]
        public string Id { get; set; }

        [DataMember(Name = "cutId")]
        public string CutId { get; set; }

        [DataMember(Name = "message")]
        public string Message { get; set; }

        [DataMember(Name = "locationName")]
        public string LocationName { get; set; }

        [DataMember(Name = "privacy")]
        public PrivacyLevel Privacy { get; set; }

        [DataMember(Name = "user")]
        public UserCard User { get; set; }

        [DataMember(Name = "author")]
        public UserCard Author { get; set; }

        [DataMember(Name = "director")]
        public UserCard Director { get; set; }

        [DataMember(Name = "uploader")]
        public UserCard Uploader { get; set; }

        [DataMember(Name = "follower")]
        public UserCard Follower { get; set; }

        [DataMember(Name = "followees")]
        public List<UserCard> Followees { get; set; }
    }
}
