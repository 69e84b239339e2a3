/*
 * Maps a group listing response. AllGroups is the envelope with the generation time, stat, payload
 * and err block, and GroupsInfo holds the paging figures and the groups themselves. The group list
 * is read through GroupConverter instead of the default list handling.
 */
using System.Runtime.Serialization;
using Valraria.Model.DataContracts;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Valraria.Model.DataContracts.Groups
{
    [DataContract]
    public class AllGroups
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

        [DataMember(Name = "groups")]
        public GroupsInfo GroupsInfo
        {
            get;
            set;
        }

        [DataMember(Name = "err")]
        public Error GroupsError
        {
            get;
            set;
        }
    }
    /// <summary>
    /// on_this_page, page, perpage and total are all kept as strings, so paging math needs parsing
    /// first. For example, page "2" with perpage "50" must become numbers before an offset of 50
    /// can be worked out.
    /// </summary>
    [DataContract]
    public class GroupsInfo
    {
        [DataMember(Name = "on_this_page")]
        public string OnThisPage
        {
            get;
            set;
        }

        [DataMember(Name = "page")]
        public string Page
        {
            get;
            set;
        }

        [DataMember(Name = "perpage")]
        public string PerPage
        {
            get;
            set;
        }

        [DataMember(Name = "total")]
        public string TotalGroups
        {
            get;
            set;
        }

        /// <summary>
        /// This list is read by GroupConverter instead of by default list binding.
        /// </summary>
        [JsonConverter(typeof(GroupConverter))]
        [DataMember(Name = "group")]
        public List<GroupItem> Group
        {
            get;
            set;
        }
    }
}
