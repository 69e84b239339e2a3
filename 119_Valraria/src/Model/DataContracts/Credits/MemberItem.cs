/*
 * Describes one cast member, with a display name, id, real name, role, username and a portraits
 * wrapper. It also carries two app-side values that the JSON does not supply.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Valraria.Model.DataContracts.Credits
{
    [DataContract]
    public class MemberItem
    {
        [DataMember(Name = "display_name")]
        public string DisplayName
        {
            get;
            set;
        }

        [DataMember(Name = "id")]
        public string UserId
        {
            get;
            set;
        }

        [DataMember (Name="realname")]
        public string RealName
        {
            get;
            set;
        }

        [DataMember(Name = "role")]
        public string Role
        {
            get;
            set;
        }

        [DataMember(Name = "username")]
        public string Username
        {
            get;
            set;
        }

        [DataMember(Name = "portraits")]
        public PortraitMembers Portraits
        {
            get;
            set;
        }

        /// <summary>
        /// ItemUrl and IsOwn have no DataMember. Under a DataContract only marked members are read,
        /// so they keep their defaults (null and false) until code sets them.
        /// </summary>
        public string ItemUrl
        {
            get;
            set;
        }

        public bool IsOwn
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Wraps the portrait array in the same way as the author and owner portrait types.
    /// </summary>
    [DataContract]
    public class PortraitMembers
    {
        [DataMember(Name = "portrait")]
        public System.Collections.Generic.List<ThumbnailItem> Portrait
        {
            get;
            set;
        }
    }
}
