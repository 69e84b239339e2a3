/*
 * Holds one album read through data contract serialization, under the member names given in each
 * DataMember attribute, and derives display text from it. TotalVideosSummary turns the video count
 * into a count-plus-label string, and AlbumInformation joins the DateGap assigned from outside
 * with that summary. Only IsSelected raises PropertyChanged, so a bound view hears about selection
 * changes but not about changes to the other properties.
 */
using System.ComponentModel;
using System.Globalization;
using System.Runtime.Serialization;
using Valraria.Converters;
using Valraria.Resources.Localization;

namespace Valraria.Model.DataContracts.Albums
{
    [DataContract]
    public class Album: INotifyPropertyChanged
    {
        #region Members
        /// <summary>
        /// Starts empty and is only replaced by a non-empty value, so AlbumInformation never gets
        /// null from DateGap.
        /// </summary>
        private string dateGap = string.Empty;

        #endregion //Members
        
        #region Properties

        [DataMember(Name = "id")]
        public string AlbumId { get; set; }
        [DataMember(Name = "title")]
        public string Title { get; set; }
        [DataMember(Name = "description")]
        public string Description { get; set; }
        [DataMember(Name = "created_on")]
        public string CreatedOn { get; set; }

        [DataMember(Name = "total_videos")]
        public int TotalVideos { get; set; }
        [DataMember(Name = "thumbnail_video")]
        public AlbumThumbnailInfo AlbumThumbnailInfo { get; set; }

        /// <summary>
        /// Total Videos Summary
        /// </summary>
        public string TotalVideosSummary
        {
            get
            {
                try
                {
                    // Only counts above one take the plural resource; zero, one and negative
                    // counts take the singular one. N0 with the invariant culture adds group
                    // separators, so 1234 becomes "1,234" followed by the plural label.
                    var totals = (TotalVideos > 1)
                               ? string.Format(CultureInfo.InvariantCulture, "{0} {1}",
                                     TotalVideos.ToString("N0", CultureInfo.InvariantCulture),
                                     AppResources.COLLECTIONS_VIDEOS_STRING)
                               : string.Format(CultureInfo.InvariantCulture, "{0} {1}",
                                     TotalVideos.ToString("N0", CultureInfo.InvariantCulture),
                                     AppResources.COLLECTIONS_VIDEO_STRING);
                    return totals;
                }
                catch
                {
                    // Any formatting failure yields an empty string instead of throwing from the
                    // getter.
                    return string.Empty;
                }
            }
        }

        public string DateGap
        {
            get { return dateGap; }
            set
            {
                // Null or empty assignments are ignored, which leaves the previous gap in place
                // instead of clearing it.
                if (!string.IsNullOrEmpty(value))
                {
                    dateGap = value;
                }
            }
        }

        /// <summary>
        /// Album Information with Date and Video Ammounts
        /// </summary>
        public string AlbumInformation
        {
            get
            {
                try
                {
                    // The separator is always written, so with DateGap still empty and three
                    // videos the result is " / 3" followed by the plural label.
                    var albumSummary = string.Format(CultureInfo.InvariantCulture, "{0} / {1}",
                                                     DateGap, TotalVideosSummary);
                    return albumSummary;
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
                // Assigning the value it already holds raises no event, so listeners only hear
                // real changes.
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
