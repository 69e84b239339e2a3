/*
 * Contracts for people data. Contacts wraps a paged contact list, ContactsDetails with page
 * counters and PersonDetails entries, and PeopleInfo wraps a single PersonDetails; both carry
 * timing, status and error. PersonDetails is shared by the two and adds SelectedThUrl, which code
 * sets, and JoinText, which is computed on read from CreatedOn through the date and day converters
 * and a localized prefix. Portraits holds the portrait images as ThumbnailItem entries.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valraria.Model.DataContracts.People
{
    #region People Contacts

    [DataContract]
    public class Contacts
    {
        [DataMember(Name = "generated_in")]
        public string GeneratedTime { get; set; }

        [DataMember(Name = "stat")]
        public string Status { get; set; }

        [DataMember(Name = "contacts")]
        public ContactsDetails ContactsDetails { get; set; }

        [DataMember(Name = "err")]
        public Error ContactError { get; set; }
    }

    [DataContract]
    public class ContactsDetails
    {
        /// <summary>
        /// Paging values are strings here, while the per-person counts below are ints, so parse
        /// these before comparing them.
        /// </summary>
        [DataMember(Name = "on_this_page")]
        public string OnThisPage { get; set; }

        [DataMember(Name = "page")]
        public string Page { get; set; }

        [DataMember(Name = "perpage")]
        public string PerPage { get; set; }

        [DataMember(Name = "total")]
        public string Total { get; set; }

        [DataMember(Name = "contact")]
        public List<PersonDetails> Persons { get; set; }
    }

    [DataContract]
    public class PeopleInfo
    {
        [DataMember(Name = "generated_in")]
        public string GeneratedTime { get; set; }

        [DataMember(Name = "stat")]
        public string Status { get; set; }

        [DataMember(Name = "person")]
        public PersonDetails Person { get; set; }

        [DataMember(Name = "err")]
        public Error PersonError { get; set; }
    }

    [DataContract]
    public class PersonDetails
    {
        [DataMember(Name = "created_on")]
        public string CreatedOn { get; set; }

        [DataMember(Name = "id")]
        public string Id { get; set; }

        [DataMember(Name = "is_plus")]
        public string IsPlus { get; set; }

        [DataMember(Name = "username")]
        public string UserName { get; set; }

        [DataMember(Name = "display_name")]
        public string DisplayName { get; set; }

        /// <summary>
        /// The counts are ints, so an absent key reads as 0.
        /// </summary>
        [DataMember(Name = "number_of_contacts")]
        public int NumberOfContacts { get; set; }

        [DataMember(Name = "number_of_uploads")]
        public int NumberOfUploads { get; set; }

        [DataMember(Name = "number_of_likes")]
        public int NumberOfLikes { get; set; }

        [DataMember(Name = "number_of_videos")]
        public int NumberOfVideos { get; set; }

        [DataMember(Name = "number_of_channels")]
        public int NumberOfChannels { get; set; }

        [DataMember(Name = "number_of_albums")]
        public int NumberOfAlbums { get; set; }

        [DataMember(Name = "number_of_groups")]
        public int NumberOfGroups { get; set; }

        [DataMember(Name = "profileurl")]
        public string ProfileUrl { get; set; }

        [DataMember(Name = "videosurl")]
        public string VideosUrl { get; set; }

        [DataMember(Name = "portraits")]
        public Portraits Portraits { get; set; }

        /// <summary>
        /// Not read from JSON; stays null until code sets it.
        /// </summary>
        public string SelectedThUrl { get; set; }

        public string JoinText
        {
            get
            {
                // CalcDays runs before the try, so any exception it throws reaches the caller of
                // the getter.
                var value = Converters.DatesDifference.CalcDays(CreatedOn).ToString();
                // Only a non-empty day value is formatted; otherwise the getter returns an empty
                // string.
                if (!string.IsNullOrEmpty(value))
                {
                    try
                    {
                        // Builds '<joined text> <converted days>' with invariant formatting, with
                        // the prefix taken from the localized resource string.
                        return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} {1}",
                            Resources.Localization.AppResources.ACCOUNT_JOINED_STRING, Converters.DayConverter.Convert(value));
                    }
                    catch
                    {
                        // A failure in DayConverter.Convert or in formatting gives an empty
                        // string, so the getter yields empty text rather than throwing from this
                        // step.
                        return string.Empty;
                    }
                }
                return string.Empty;
            }
        }
    }

    [DataContract]
    public class Portraits
    {
        /// <summary>
        /// Portrait images reuse ThumbnailItem, and the list is null if the key is absent.
        /// </summary>
        [DataMember(Name = "portrait")]
        public List<ThumbnailItem> PortraitItems { get; set; }
    }

    #endregion People Contacts
}
