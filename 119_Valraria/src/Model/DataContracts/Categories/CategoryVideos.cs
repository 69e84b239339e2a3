namespace Valraria.Model.DataContracts.Categories
{
    using System.Runtime.Serialization;

    using Valraria.Model.DataContracts.Albums;

    /// <summary>
    /// CategoryVideos object class.
    /// </summary>
    [DataContract]
    public class CategoryVideos
    {
        /// <summary>
        /// Gets or sets generated time.
        /// </summary>
        [DataMember(Name = "generated_in")]
        public string GeneratedTime { get; set; }

        /// <summary>
        /// Gets or sets status.
        /// </summary>
        [DataMember(Name = "stat")]
        public string Status { get; set; }

        /// <summary>
        /// Gets or sets videos of type CategoryVideo.
        /// </summary>
        [DataMember(Name = "videos")]
        public CategoryVideo CategoryVideo { get; set; }

        /// <summary>
        /// Gets or sets category error.
        /// </summary>
        [DataMember(Name = "err")]
        public Error CategoryError { get; set; }
    }

    /// <summary>
    /// CategoryVideo object class.
    /// </summary>
    [DataContract]
    public class CategoryVideo
    {
        /// <summary>
        /// Gets or sets total count of videos.
        /// </summary>
        [DataMember(Name = "total")]
        public string TotalVideosCount { get; set; }

        /// <summary>
        /// Gets or sets video list.
        /// </summary>
        [DataMember(Name = "video")]
        public System.Collections.Generic.List<CategoryVideoItem> VideoItems { get; set; }
    }

    /// <summary>
    /// CategoryVideoItem object class.
    /// </summary>
    [DataContract]
    public class CategoryVideoItem
    {
        /// <summary>
        /// Gets or sets video id.
        /// </summary>
        [DataMember(Name = "id")]
        public string VideoId { get; set; }

        /// <summary>
        /// Gets or sets title.
        /// </summary>
        [DataMember(Name = "title")]
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets description.
        /// </summary>
        [DataMember(Name = "description")]
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets ownerItem of type CategoryOwnerItem.
        /// </summary>
        [DataMember(Name = "owner")]
        public CategoryOwnerItem VideoOwner { get; set; }

        /// <summary>
        /// Gets or sets number of plays.
        /// </summary>
        [DataMember(Name = "number_of_plays")]
        public double NumberOfPlays { get; set; }

        /// <summary>
        /// Gets or sets thumbnails of type CategoryVideoThumbNails.
        /// </summary>
        [DataMember(Name = "thumbnails")]
        public CategoryVideoThumbNails Thumbnails { get; set; }

        /// <summary>
        /// Gets or sets selected thumbnail size Url.
        /// </summary>
        public string SelectedThUrl { get; set; }
    }

    /// <summary>
    /// CategoryOwnerItem object class.
    /// </summary>
    [DataContract]
    public class CategoryOwnerItem
    {
        /// <summary>
        /// Gets or sets display name.
        /// </summary>
        [DataMember(Name = "display_name")]
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets user name.
        /// </summary>
        [DataMember(Name = "username")]
        public string UserName { get; set; }
    }

    /// <summary>
    /// CategoryVideoThumbNails object class.
    /// </summary>
    [DataContract]
    public class CategoryVideoThumbNails
    {
        /// <summary>
        /// Gets or sets ThumbnailList of type List.
        /// </summary>
        [DataMember(Name = "thumbnail")]
        public System.Collections.Generic.List<ThumbnailItem> ThumbnailList { get; set; }
    }
}
