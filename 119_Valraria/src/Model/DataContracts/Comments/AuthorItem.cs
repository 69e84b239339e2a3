/*
 * Describes a comment author as a display name, an id and a portraits wrapper.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace Valraria.Model.DataContracts.Comments
{
    [DataContract]
    public class AuthorItem
    {
        [DataMember(Name = "display_name")]
        public string DisplayName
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

        [DataMember(Name = "portraits")]
        public Portraits Portraits
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Mirrors the extra JSON object that wraps the portrait array, so the images are reached
    /// through Portraits.Portrait as a list of ThumbnailItem.
    /// </summary>
    [DataContract]
    public class Portraits
    {
        [DataMember(Name = "portrait")]
        public List<ThumbnailItem> Portrait
        {
            get;
            set;
        }
    }
}
