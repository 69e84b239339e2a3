using System.Runtime.Serialization;

namespace Telnezo.Api.Request
{
    [DataContract]
    public class VerifyUserRequest
    {
        [DataMember(Name = "deviceId")]
        public string DeviceId { get; set; }

        [DataMember(Name = "username")]
        public string Name { get; set; }

        [DataMember(Name = "passwordHash")]
        public string PasswordHash { get; set; }
    }
}
