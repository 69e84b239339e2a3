namespace Valraria.Model.DataContracts.Categories
{
    using System.Runtime.Serialization;
    using System.Collections.Generic;

    using Newtonsoft.Json;

    /// <summary>
    /// CategoryChannels object class.
    /// </summary>
    [DataContract]
    public class CategoryChannels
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
        /// Gets or sets Channel items of type ChannelItems.
        /// </summary>
        [DataMember(Name = "channels")]
        public ChannelItems Channels { get; set; }

        /// <summary>
        /// Gets or sets error.
        /// </summary>
        [DataMember(Name = "err")]
        public Error CategoryChannelError { get; set; }
    }

    /// <summary>
    /// ChannelItems object class.
    /// </summary>
    [DataContract]
    public class ChannelItems
    {
        /// <summary>
        /// Gets or sets all category channels of type List.
        /// </summary>
        [JsonConverter(typeof(CategoryChannelConverter))]
        [DataMember(Name = "channel")]
        public List<ChannelItem> AllCategoryChannels { get; set; }
    }

    /// <summary>
    /// ChannelItem object class.
    /// </summary>
    [DataContract]
    public class ChannelItem
    {
        /// <summary>
        /// Gets or sets channel id.
        /// </summary>
        [DataMember(Name = "id")]
        public string ChannelID { get; set; }

        /// <summary>
        /// Gets or sets name.
        /// </summary>
        [DataMember(Name = "name")]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets description.
        /// </summary>
        [DataMember(Name = "description")]
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets created time.
        /// </summary>
        [DataMember(Name = "created_on")]
        public string CreatedOn { get; set; }

        /// <summary>
        /// Gets or sets total videos count.
        /// </summary>
        [DataMember(Name = "total_videos")]
        public int TotalVideos { get; set; }

        /// <summary>
        /// Gets or sets total subscribers.
        /// </summary>
        [DataMember(Name = "total_subscribers")]
        public int TotalSubscribers { get; set; }

        /// <summary>
        /// Gets or sets thumbnail url.
        /// </summary>
        [DataMember(Name = "thumbnail_url")]
        public string ThumbnailUrl { get; set; }

        /// <summary>
        /// Gets total videos summary. 
        /// </summary>
        public string TotalVideosSummary
        {
            // Plural wording is used only for counts above one; zero and one both take the
            // singular resource.
            get
            {
                string totalVideosSummary = string.Empty;

                try
                {
                    // Example: 1500 becomes "1,500" followed by the plural videos word; 1 becomes
                    // "1" followed by the singular word.
                    if (this.TotalVideos > 1)
                    {
                        // Digits are grouped with the invariant culture, so the separator is
                        // always a comma whatever the phone language, while the word comes from
                        // localized resources.
                        totalVideosSummary = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                            "{0} {1}",
                            this.TotalVideos.ToString("N0", System.Globalization.CultureInfo.InvariantCulture), Valraria.Resources.Localization.AppResources.CHANNELS_MOST_VIDEOS_VIDEOS_STRING);
                    }
                    else
                    {
                        totalVideosSummary = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} {1}", 
                            this.TotalVideos.ToString("N0", System.Globalization.CultureInfo.InvariantCulture), Valraria.Resources.Localization.AppResources.CHANNELS_MOST_VIDEOS_VIDEO_STRING);
                    }
                }
                catch
                {
                    // On any formatting failure the summary is blank rather than throwing into the
                    // binding.
                    totalVideosSummary = string.Empty;
                }

                return totalVideosSummary;
            }
        }

        /// <summary>
        /// Gets get subscriber summary.
        /// </summary>
        public string TotalSubscribersSummary
        {
            // The same rule applies as for videos: only counts above one use the plural
            // subscribers resource.
            get
            {
                string totalSubScribersSummary = string.Empty;

                try
                {
                    // Negative counts also fall to the singular branch.
                    if (this.TotalSubscribers > 1)
                    {
                        totalSubScribersSummary = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} {1}",
                            this.TotalSubscribers.ToString("N0", System.Globalization.CultureInfo.InvariantCulture), Valraria.Resources.Localization.AppResources.CHANNELS_MOST_MEMBERS_SUBSCRIBERS_STRING);
                    }
                    else
                    {
                        totalSubScribersSummary = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} {1}",
                            this.TotalSubscribers.ToString("N0", System.Globalization.CultureInfo.InvariantCulture), Valraria.Resources.Localization.AppResources.CHANNELS_MOST_MEMBERS_SUBSCRIBER_STRING);
                    }
                }
                catch
                {
                    totalSubScribersSummary = string.Empty;
                }

                return totalSubScribersSummary;
            }
        }
    }
}
