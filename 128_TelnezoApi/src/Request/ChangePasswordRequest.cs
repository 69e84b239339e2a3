/*
 * Request body wrapping password content under the JSON key "password".
 */
using System.Runtime.Serialization;

namespace Telnezo.Api.Request
{
    [DataContract]
    public class ChangePasswordRequest
    {
        [DataMember(Name = "password")]
        public PasswordContent Password { get; set; }
    }
}
