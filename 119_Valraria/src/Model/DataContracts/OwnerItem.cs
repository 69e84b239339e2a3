/*
 * Describes the owner of an item: display name, id, real name, username, a link to their videos
 * and a portraits wrapper whose list holds ThumbnailItem entries.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace Valraria.Model.DataContracts
{
    [DataContract]
    public class OwnerItem
    {
        /// <summary>
        /// display_name maps to Name here, not to DisplayName as it does in AuthorItem and
        /// MemberItem.
        /// </summary>
        [DataMember(Name = "display_name")]
        public string Name
        {
            get;
            set;
        }

        [DataMember(Name = "id")]
        public string Id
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

        [DataMember(Name = "username")]
        public string UserName
        {
            get;
            set;
        }

        /// <summary>
        /// The JSON key is "videosurl", written without an underscore.
        /// </summary>
        [DataMember(Name = "videosurl")]
        public string VideosUrl
        {
            get;
            set;
        }

        [DataMember(Name = "portraits")]
        public PortraitInfo Portraits
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Mirrors the JSON object wrapped around the portrait array.
    /// </summary>
    [DataContract]
    public class PortraitInfo
    {
        [DataMember(Name = "portrait")]
        public List<ThumbnailItem> Portrait
        {
            get;
            set;
        }
    }
}
