namespace Valraria.Model.DataContracts.Albums
{
    using System.Runtime.Serialization;

    /// <summary>
    /// GetAll object class.
    /// </summary>
    [DataContract]
    public class GetAll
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
        /// Gets or sets Albums of type Albums.
        /// </summary>
        [DataMember(Name = "albums")]
        public Albums Albums { get; set; }

        /// <summary>
        /// Gets or sets Albumerror.
        /// </summary>
        [DataMember(Name = "err")]
        public Error AlbumsError { get; set; }
    }

    /// <summary>
    /// Albums object class.
    /// </summary>
    [DataContract]
    public class Albums
    {
        /// <summary>
        /// Gets or sets total.
        /// </summary>
        [DataMember(Name = "total")]
        public int Total { get; set; }

        /// <summary>
        /// Gets or sets albumList of type List.
        /// </summary>
        [DataMember(Name = "album")]
        public System.Collections.Generic.List<Album> AlbumList { get; set; }
    }
}
