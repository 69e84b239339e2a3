namespace Valraria.Model.DataContracts.Albums
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    /// <summary>
    /// AlbumThumbnailInfo object class,
    /// </summary>
    [DataContract]
    public class AlbumThumbnailInfo
    {
        /// <summary>
        /// Gets or sets selected thumbnail url.
        /// </summary>
        public string SelectedThUrl { get; set; }

        /// <summary>
        /// Gets or sets id.
        /// </summary>
        [DataMember(Name = "id")]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets owner.
        /// </summary>
        [DataMember(Name = "owner")]
        public string Owner { get; set; }

        /// <summary>
        /// Gets or sets title.
        /// </summary>
        [DataMember(Name = "title")]
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets AlbumThumbNails of type AlbumThumbNails.
        /// </summary>
        [DataMember(Name = "thumbnails")]
        public AlbumThumbNails AlbumThumbNails { get; set; }
    }

    /// <summary>
    /// AlbumThumbNails object class.
    /// </summary>
    [DataContract]
    public class AlbumThumbNails
    {
        /// <summary>
        /// Gets or sets thumbnailList of type List.
        /// </summary>
        [DataMember(Name = "thumbnail")]
        public List<ThumbnailItem> ThumbnailList { get; set; }
    }
}
