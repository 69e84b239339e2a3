using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Telnezo.Api.Model
{
    /// <summary>A comment on a movie.</summary>
    [DataContract]
    public class Comment
    {
        [DataMember(Name = "author")]
        public UserCard Author { get; set; }

        [DataMember(Name = "message")]
        public string Message { get; set; }

        [DataMember(Name = "authorId")]
        public string AuthodId { get; set; }

        [DataMember(Name = "relativeTimestamp")]
        public string RelativeTimeStamp { get; set; }
    }
}
