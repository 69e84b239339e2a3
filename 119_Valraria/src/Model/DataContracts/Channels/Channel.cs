/*
 * Holds one channel read through data contract serialization, including its creator details, and
 * derives display strings from its counts and creation date. The video and subscriber summaries
 * each pair a grouped count with a singular or plural label, ChannelInformation joins the two with
 * a slash, and DateGap turns CreatedOn into a relative-day phrase. Every derived getter catches
 * exceptions and returns an empty string. Only IsSelected raises PropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.Serialization;
using Valraria.Converters;
using Valraria.Resources.Localization;

namespace Valraria.Model.DataContracts.Channels
{
    [DataContract]
    public class Channel: INotifyPropertyChanged
    {
        /// <summary>
        /// DateGap compares these against the text form of the day count, so the tests are on
        /// strings, not numbers.
        /// </summary>
        private const string zeroDay = "0";
        private const string oneDay = "1";
        #region Properties
        
        [DataMember(Name = "id")]
        public string ChannelID { get; set; }
        [DataMember(Name = "name")]
        public string Name { get; set; }
        [DataMember(Name = "description")]
        public string Description { get; set; }
        [DataMember(Name = "created_on")]
        public string CreatedOn { get; set; }

        [DataMember(Name = "total_videos")]
        public int TotalVideos { get; set; }
        [DataMember(Name = "total_subscribers")]
        public int TotalSubscribers { get; set; }
        [DataMember(Name = "thumbnail_url")]
        public string ThumbnailUrl { get; set; }

        [DataMember(Name = "creator")]
        public OwnerItem CreatorDetails { get; set; }

        public string TotalVideosSummary
        {
            get
            {
                try
                {
                    // Only counts above one are plural, so both 0 and 1 take the singular label:
                    // zero videos yields "0" followed by the singular video string.
                    var totals = TotalVideos > 1
                               ? string.Format(CultureInfo.InvariantCulture, "{0} {1}", TotalVideos.ToString("N0", CultureInfo.InvariantCulture), AppResources.CHANNELS_MOST_VIDEOS_VIDEOS_STRING)
                               : string.Format(CultureInfo.InvariantCulture, "{0} {1}", TotalVideos.ToString("N0", CultureInfo.InvariantCulture), AppResources.CHANNELS_MOST_VIDEOS_VIDEO_STRING);
                    
                    return totals;
                }
                catch
                {
                    return string.Empty;
                }
            }
        }
        
        public string TotalSubscribersSummary
        {
            get
            {
                try
                {
                    // Follows the same rule as the video summary: 2500 subscribers give "2,500"
                    // plus the plural label, while 1 gives "1" plus the singular one.
                    var totals = TotalSubscribers > 1
                               ? string.Format(CultureInfo.InvariantCulture, "{0} {1}", TotalSubscribers.ToString("N0", CultureInfo.InvariantCulture), AppResources.CHANNELS_MOST_MEMBERS_SUBSCRIBERS_STRING)
                               : string.Format(CultureInfo.InvariantCulture, "{0} {1}", TotalSubscribers.ToString("N0", CultureInfo.InvariantCulture), AppResources.CHANNELS_MOST_MEMBERS_SUBSCRIBER_STRING);
                    
                    return totals;
                }
                catch
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Has no DataMember attribute, so it is not part of the serialized contract and gets its
        /// value only from code.
        /// </summary>
        public string SelectedPortraitUrl { get; set; }

        public string DateGap
        {
            get
            {
                string addedDateGap;
                try
                {
                    // CreatedOn is passed as the raw string, and any exception thrown here falls
                    // to the catch and yields an empty gap.
                    var dateCalc = DatesDifference.CalcDays(CreatedOn);
                    // The result is turned into text with ToString and no culture, then matched as
                    // text: a count of 0 gives the today string, and 1 gives "1" plus
                    // DAY_AGO_STRING.
                    var days = dateCalc.ToString();

                    if (days.Equals(zeroDay))
                    {
                        addedDateGap = AppResources.TODAY_STRING;
                    }
                    else if (days.Equals(oneDay))
                    {
                        addedDateGap = string.Format(CultureInfo.InvariantCulture, "{0} {1}", days, AppResources.DAY_AGO_STRING);
                    }
                    else
                    {
                        // Any other text, such as "5", gives "5" plus DAYS_AGO_STRING; this branch
                        // also takes anything that is neither "0" nor "1", including a negative
                        // count.
                        addedDateGap = string.Format(CultureInfo.InvariantCulture, "{0} {1}", days, AppResources.DAYS_AGO_STRING);
                    }
                }
                catch (Exception)
                {
                    addedDateGap = string.Empty;
                }

                return addedDateGap;
            }
        }

        public string ChannelInformation
        {
            get
            {
                try
                {
                    // Unlike the album text, this leaves the date out. Four videos and one
                    // subscriber give "4" plus the plural video label, a slash, then "1" plus the
                    // singular subscriber label.
                    var channelSummary = string.Format(CultureInfo.InvariantCulture, "{0} / {1}",
                                                     TotalVideosSummary, TotalSubscribersSummary);
                    return channelSummary;
                }
                catch
                {
                    return string.Empty;
                }
            }
        }

        #region --- INotifyPropertyChanged implementation ---

        public event PropertyChangedEventHandler PropertyChanged;

        bool isSelected = false;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is selected.
        /// </summary>
        /// <value><c>true</c> if this instance is selected; otherwise, <c>false</c>.</value>
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                // Assigning the value it already holds raises no event.
                if (value != isSelected)
                {
                    isSelected = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("IsSelected"));
                    }
                }
            }
        }
        #endregion


        #endregion //Properties
    }
}
