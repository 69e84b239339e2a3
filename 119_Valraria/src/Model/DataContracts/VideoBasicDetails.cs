/*
 * Data contract for a video's basic details. Each field, including the HD flag and the dates, is
 * kept as the raw string from the reply.
 */
using System.Runtime.Serialization;


namespace Valraria.Model.DataContracts
{
    [DataContract]
    public class VideoBasicDetails
    {
        #region PROPERTIES
        [DataMember(Name = "embed_privacy")]
        public string VideoEmbdPrivacy { get; set; }

        [DataMember(Name = "id")]
        public string VideoID { get; set; }

        /// <summary>
        /// Kept as text rather than a bool, so callers compare the string value.
        /// </summary>
        [DataMember(Name = "is_hd")]
        public string VideoHDQuality { get; set; }

        [DataMember(Name = "license")]
        public string VideoLicense { get; set; }

        /// <summary>
        /// Dates are stored unparsed; any conversion happens wherever they are read.
        /// </summary>
        [DataMember(Name = "modified_date")]
        public string VideoModifiedDate { get; set; }

        [DataMember(Name = "owner")]
        public string VideoOwner { get; set; }

        [DataMember(Name = "privacy")]
        public string VideoPrivacy { get; set; }

        [DataMember(Name = "title")]
        public string VideoTitle { get; set; }

        [DataMember(Name = "upload_date")]
        public string VideoUploadDate { get; set; }
        #endregion
    }
}
