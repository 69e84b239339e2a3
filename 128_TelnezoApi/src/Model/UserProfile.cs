using System.Runtime.Serialization;

namespace Telnezo.Api.Model
{
    /// <summary>A user's profile.</summary>
    [DataContract]
    public class UserProfile
    {
        [DataMember(Name = "username")]
        public string Username { get; set; }

        [DataMember(Name = "displayName")]
        public string DisplayName { get; set; }

        [DataMember(Name = "email")]
        public string Email { get; set; }
    }
}
