using System.Runtime.Serialization;

namespace Telnezo.Api.Request
{
    [DataContract]
    public class ResetPasswordRequest
    {
        [DataMember(Name = "username")]
        public string UserName { get; set; }
    }
}
