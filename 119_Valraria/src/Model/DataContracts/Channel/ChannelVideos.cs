namespace Valraria.Model.DataContracts.Channel
{
    using System.Runtime.Serialization;

    /// <summary>
    /// ChannelVideos object class.
    /// </summary>
    [DataContract]
    public class ChannelVideos
    {
        /// <summary>
        /// Gets or sets GeneratedTime.
        /// </summary>
        [DataMember(Name = "generated_in")]
        public string GeneratedTime { get; set; }

        /// <summary>
        /// Gets or sets Status.
        /// </summary>
        [DataMember(Name = "stat")]
        public string Status { get; set; }

        /// <summary>
        /// Gets or sets VideosInfo of type VideosInfo.
        /// </summary>
        [DataMember(Name = "videos")]
        public VideosInfo VideosInfo { get; set; }

        /// <summary>
        /// Gets or sets errorInfo.
        /// </summary>
         [DataMember(Name = "err")]
        public Error ChannelError { get; set; }
    }
}
