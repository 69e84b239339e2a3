using System.Runtime.Serialization;

namespace Telnezo.Api.Request
{
    [DataContract]
    public class AddCommentRequest
    {
        [DataMember(Name = "message")]
        public string Message { get; set; }
    }
}
