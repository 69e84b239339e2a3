using System.Runtime.Serialization;

namespace Telnezo.Api.Request
{
    [DataContract]
    public class PasswordContent
    {
        [DataMember(Name = "password")]
        public string Password { get; set; }

        [DataMember(Name = "newPassword")]
        public string NewPassword { get; set; }
    }
}
