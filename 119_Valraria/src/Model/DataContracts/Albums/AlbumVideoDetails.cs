namespace Valraria.Model.DataContracts.Albums
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    /// <summary>
    /// AlbumVideoDetails object class,
    /// </summary>
    [DataContract]
    public class AlbumVideoDetails
    {
        /// <summary>
        /// Gets or sets video id.
        /// </summary>
        [DataMember(Name = "id")]
        public int VideoId { get; set; }

        /// <summary>
        /// Gets or sets video title.
        /// </summary>
        [DataMember(Name = "title")]
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets video description.
        /// </summary>
        [DataMember(Name = "description")]
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets video upload date.
        /// </summary>
        [DataMember(Name = "upload_date")]
        public string UploadDate { get; set; }

        /// <summary>
        /// Gets or sets video number of plays.
        /// </summary>
        [DataMember(Name = "number_of_plays")]
        public string NumberOfPlays { get; set; }

        /// <summary>
        /// Gets or sets video owner details of type AlbumVideosOwner.
        /// </summary>
        [DataMember(Name = "owner")]
        public AlbumVideosOwner Owner { get; set; }

        /// <summary>
        /// Gets or sets video thumbnails.
        /// </summary>
        [DataMember(Name = "thumbnails")]
        public AlbumVideoThumbnails Thumbnails { get; set; }

        /// <summary>
        /// Gets or sets selected thumbnail size url.
        /// </summary>
        public string SelectedThumbnailUrl { get; set; }
    }

    /// <summary>
    /// AlbumVideoThumbnails object class,
    /// </summary>
    [DataContract]
    public class AlbumVideoThumbnails
    {
        /// <summary>
        /// Gets or sets thumbnail list.
        /// </summary>
        [DataMember(Name = "thumbnail")]
        public List<ThumbnailItem> Thumbnail { get; set; }
    }

    /// <summary>
    /// AlbumVideosOwner object class.
    /// </summary>
    [DataContract]
    public class AlbumVideosOwner
    {
        /// <summary>
        /// Gets or sets owner name.
        /// </summary>
        [DataMember(Name = "display_name")]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets owner id.
        /// </summary>
        [DataMember(Name = "id")]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets user real name.
        /// </summary>
        [DataMember(Name = "realname")]
        public string RealName { get; set; }

        /// <summary>
        /// Gets or sets user user name.
        /// </summary>
        [DataMember(Name = "username")]
        public string UserName { get; set; }

        /// <summary>
        /// Gets or sets user videos Url.
        /// </summary>
        [DataMember(Name = "videosurl")]
        public string VideosUrl { get; set; }
    }
}
