using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Telnezo.Api.Model
{
    /// <summary>A movie (cut) of one or more users' videos.</summary>
    [DataContract]
    public class Cut
    {
        [DataMember(Name = "id")]
        public string Id { get; set; }

        [DataMember(Name = "kind")]
        public MovieKind Kind { get; set; }

        [DataMember(Name = "privacy")]
        public PrivacyLevel Privacy { get; set; }

        [DataMember(Name = "director")]
        public UserCard Director { get; set; }

        [DataMember(Name = "directorIds")]
        public List<string> DirectorIds { get; set; }

        [DataMember(Name = "contributors")]
        public List<UserCard> Contributors { get; set; }

        [DataMember(Name = "timestamp")]
        public string Timestamp { get; set; }

        [DataMember(Name = "locationName")]
        public string LocationName { get; set; }

        [DataMember(Name = "location")]
        public object Location { get; set; }

        [DataMember(Name = "views")]
        public int Views { get; set; }

        [DataMember(Name = "likes")]
        public int Rating { get; set; }

        [DataMember(Name = "comments")]
        public int CommentCount { get; set; }

        [DataMember(Name = "remixes")]
        public int NumRemixes { get; set; }

        [DataMember(Name = "isLiked")]
        public bool IsLikedByLoggedIsUser { get; set; }

        [DataMember(Name = "media")]
        public CutMedia Media { get; set; }

        [DataMember(Name = "relatedCuts")]
        public Operation RelatedCuts { get; set; }

        [DataMember(Name = "operations")]
        public Dictionary<string, Operation> Operations { get; set; }
    }
}
