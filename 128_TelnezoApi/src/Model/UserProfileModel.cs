/*
 * Wraps a single user profile under the JSON key "profile".
 */
using System.Runtime.Serialization;

namespace Telnezo.Api.Model
{
    [DataContract]
    public class UserProfileModel
    {
        [DataMember(Name = "profile")]
        public UserProfile Profile { get; set; }
    }
}
