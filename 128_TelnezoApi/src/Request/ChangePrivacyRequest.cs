/*
 * Request body carrying a privacy level under the JSON key "privacy".
 */
using System.Runtime.Serialization;

namespace Telnezo.Api.Request
{
    [DataContract]
    public class ChangePrivacyRequest
    {
        [DataMember(Name = "privacy")]
        public PrivacyLevel Privacy { get; set; }
    }
}
