using System.Runtime.Serialization;

namespace Telnezo.Api.Request
{
    [DataContract]
    public class CreateUserRequest
    {
        [DataMember(Name = "username")]
        public string UserName { get; set; }

        [DataMember(Name = "passwordHash")]
        public string PasswordHash { get; set; }

        [DataMember(Name = "email")]
        public string Email { get; set; }
    }
}
