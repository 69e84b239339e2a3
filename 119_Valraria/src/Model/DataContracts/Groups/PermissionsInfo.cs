/*
 * Lists a group's permission settings. Each JSON key maps to a string property, and the values are
 * kept as raw text instead of bools or enums.
 */
using System.Runtime.Serialization;
namespace Valraria.Model.DataContracts.Groups
{
    [DataContract]
    public class PermissionsInfo
    {
        /// <summary>
        /// Because this is a string, a check must compare text rather than test a bool.
        /// </summary>
        [DataMember(Name = "can_users_apply")]
        public string CanApply
        {
            get;
            set;
        }
        [DataMember(Name = "group_type")]
        public string GroupType
        {
            get;
            set;
        }
        /// <summary>
        /// Each who_can_* key maps to the property built from the same words, so a new permission
        /// key follows that pattern.
        /// </summary>
        [DataMember(Name = "who_can_add_vids")]
        public string WhoCanAddVids
        {
            get;
            set;
        }
        [DataMember(Name = "who_can_comment")]
        public string WhoCanComment
        {
            get;
            set;
        }
        [DataMember(Name = "who_can_create_events")]
        public string WhoCanCreateEvents
        {
            get;
            set;
        }
        [DataMember(Name = "who_can_invite")]
        public string WhoCanInvite
        {
            get;
            set;
        }
        [DataMember(Name = "who_can_upload")]
        public string WhoCanUpload
        {
            get;
            set;
        }
        [DataMember(Name = "who_can_use_forums")]
        public string WhoCanUseForums
        {
            get;
            set;
        }
    }
}
