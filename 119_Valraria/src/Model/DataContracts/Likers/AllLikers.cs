/*
 * Maps a likers response. AllLikers is the envelope with the generation time, stat, payload and
 * err block, and LikersInfo carries the total and the users. The user list is read through
 * LikersConverter, so one user object and an array both become a list.
 */
using System.Runtime.Serialization;
using Valraria.Model.DataContracts;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Valraria.Model.DataContracts.Likers
{
     [DataContract]
    public class AllLikers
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

        [DataMember(Name = "likers")]
        public LikersInfo LikersInfo
        {
            get;
            set;
        }

        [DataMember (Name="err")]
        public Error LikersError
        {
            get;
            set;
        }
    }

    [DataContract]
    public class LikersInfo
    {
        /// <summary>
        /// total is text here, even though it counts users.
        /// </summary>
        [DataMember(Name = "total")]
        public string TotalLikers
        {
            get;
            set;
        }

        [JsonConverter(typeof(LikersConverter))]
        [DataMember(Name = "user")]
        public List<UserItem> User
        {
            get;
            set;
        }
    }
}
