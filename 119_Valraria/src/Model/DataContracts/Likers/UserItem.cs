/*
 * Data contract for one user who liked an item, with two computed read-only properties for
 * display. DateGap turns the like date into relative text, and Name picks the best available name.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;
using Valraria.Converters;
using Valraria.Resources.Localization;

namespace Valraria.Model.DataContracts.Likers
{
    [DataContract]
    public class UserItem
    {
        #region CONST
        /// <summary>
        /// Compared against the string form of the day count returned by DatesDifference.CalcDays.
        /// </summary>
        private const string zeroDay = "0";
        private const string oneDay = "1";
        #endregion

        [DataMember(Name = "display_name")]
        public string DisplayName { get; set; }

        [DataMember(Name = "id")]
        public string Id { get; set; }

        [DataMember(Name = "liked_on")]
        public string LikedOn { get; set; }

        [DataMember(Name = "profileurl")]
        public string ProfileUrl { get; set; }

        [DataMember(Name = "realname")]
        public string RealName { get; set; }

        [DataMember(Name = "username")]
        public string UserName { get; set; }

        [DataMember(Name = "videosurl")]
        public string VideosUrl { get; set; }

        [DataMember(Name = "portraits")]
        public Portraits Portraits { get; set; }

        /// <summary>
        /// Not a DataMember, so the serializer neither reads nor writes it.
        /// </summary>
        public string SelectedThUrl { get; set; }

        /// <summary>
        /// Worked values: 0 gives TODAY_STRING, 1 gives "1 " plus DAY_AGO_STRING, 45 gives "45 "
        /// plus DAYS_AGO_STRING, and 120 gives "4 " plus MONTHS_AGO_STRING.
        /// </summary>
        public string DateGap
        {
            get
            {
                int days;
                string diffDate;
                try
                {
                    string difference = DatesDifference.CalcDays(LikedOn).ToString();

                    if (difference.Equals(zeroDay))
                    {
                        diffDate = AppResources.TODAY_STRING;
                    }
                    else if (difference.Equals(oneDay))
                    {
                        // Uses the invariant culture, while the other branches build the text by
                        // concatenation.
                        diffDate = string.Format(CultureInfo.InvariantCulture,"{0} {1}", difference, AppResources.DAY_AGO_STRING);
                    }
                    else if (int.TryParse(difference, out days))
                    {
                        if (days > 90)
                        {
                            // Integer division truncates, so 100 days shows as 3 months; counts of
                            // 90 or fewer, including negative ones, stay in days.
                            diffDate = (days / 30) + " " + AppResources.MONTHS_AGO_STRING;
                        }
                        else
                        {
                            diffDate = difference + " " + AppResources.DAYS_AGO_STRING;
                        }
                    }
                    else
                    {
                        // Reached only when the count's text does not parse as an int.
                        diffDate = AppResources.TODAY_STRING;
                    }
                }
                catch (Exception)
                {
                    // Any exception from the day calculation yields an empty label instead of
                    // propagating out of the getter.
                    diffDate = string.Empty;
                }
                return diffDate;
            }
        }

        public string Name
        {
            // Falls back to UserName when RealName is null or empty.
            get { return !string.IsNullOrEmpty(RealName) ? RealName : UserName; }
        }
    }

    [DataContract]
    public class Portraits
    {
        [DataMember(Name = "portrait")]
        public System.Collections.Generic.List<ThumbnailItem> Portrait { get; set; }
    }
}
