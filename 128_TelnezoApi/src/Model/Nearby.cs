/*
 * Carries two integers that DataContract serialization binds to the member names recording and
 * ready.
 */
using System.Runtime.Serialization;

namespace Telnezo.Api.Model
{
    [DataContract]
    public class Nearby
    {
        [DataMember(Name = "recording")]
        public int Recording { get; set; }

        [DataMember(Name = "ready")]
        public int Ready { get; set; }
    }
}
