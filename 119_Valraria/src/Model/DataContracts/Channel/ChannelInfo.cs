namespace Valraria.Model.DataContracts.Channel
{
    using System.Runtime.Serialization;

    /// <summary>
    /// ChannelInfo object class.
    /// </summary>
    [DataContract]
    public class ChannelInfo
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
        /// Gets or sets channel info details of type ChannelInfoDetails.
        /// </summary>
        [DataMember(Name = "channel")]
        public ChannelInfoDetails Channel { get; set; }

        /// <summary>
        /// Gets or sets error.
        /// </summary>
        [DataMember(Name = "err")]
        public Error ChannelError { get; set; }
    }

    /// <summary>
    /// ChannelInfoDetails object class.
    /// </summary>
    [DataContract]
    public class ChannelInfoDetails
    {
        /// <summary>
        /// Gets or sets video Id.
        /// </summary>
        [DataMember(Name = "id")]
        public string VideoId { get; set; }

        /// <summary>
        /// Gets or sets BadGeUrl.
        /// </summary>
        [DataMember(Name = "badge_url")]
        public string BadGeUrl { get; set; }

        /// <summary>
        /// Gets or sets Name.
        /// </summary>
        [DataMember(Name = "name")]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets Description.
        /// </summary>
        [DataMember(Name = "description")]
        public string Description { get; set; }
    }
}
