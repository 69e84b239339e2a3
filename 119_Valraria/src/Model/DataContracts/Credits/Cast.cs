/*
 * Maps a cast response. The envelope carries the generation time, a stat string, the cast payload
 * and an err block, and CastInfo holds the total and the member list. Members is read through
 * CastConverter, so a single member object and an array both end up as a list.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Valraria.Model.DataContracts;
using System.Collections.Generic;

namespace Valraria.Model.DataContracts.Credits
{
    [DataContract]
    public class Cast
    {
        [DataMember(Name = "generated_in")]
        public string GeneratedTime
        {
            get;
            set;
        }

        [DataMember(Name = "stat")]
        public string Status
        {
            get;
            set;
        }

        [DataMember(Name = "cast")]
        public CastInfo CastInfo
        {
            get;
            set;
        }

        [DataMember(Name = "err")]
        public Error CastError
        {
            get;
            set;
        }
    }

    [DataContract]
    public class CastInfo
    {
        /// <summary>
        /// total is kept as text, so it must be parsed before it is compared with Members.Count.
        /// </summary>
        [DataMember(Name = "total")]
        public string Total
        {
            get;
            set;
        }

        [DataMember(Name = "member")]
        [JsonConverter(typeof(CastConverter))]
        public List<MemberItem> Members
        {
            get;
            set;
        }
    }
}
