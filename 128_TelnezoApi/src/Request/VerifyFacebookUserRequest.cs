using System.Runtime.Serialization;

namespace Telnezo.Api.Request
{
    [DataContract]
    public class VerifyFacebookUserRequest
    {
        [DataMember(Name = "deviceId")]
        public string DeviceId { get; set; }

        [DataMember(Name = "facebookUserId")]
        public string FacebookUserId { get; set; }

        [DataMember(Name = "facebookToken")]
        public string FacebookToken { get; set; }

        [DataMember(Name = "expiryDate")]
        public string ExpiryDate { get; set; }
    }
}
