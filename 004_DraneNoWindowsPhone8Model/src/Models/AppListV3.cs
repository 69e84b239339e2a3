/*
 * Holds one app list as a model that data binding can watch and that JSON (Newtonsoft),
 * DataContract and XmlSerializer can all read and write. Changes to the shown fields raise
 * PropertyChanged. Follow and thank state and the follower count raise their own typed events
 * instead, and each event carries the new value. Read-only derived properties turn the nullable
 * counts into non-negative numbers and short labels. Equality and hashing depend only on
 * AppListId. The class also gives the share identity, a deep link built from the id, and a
 * leaderboard map that is never serialized and is filled through SetLeaderboardValue.
 */
using System;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using System.IO;
using DraneNo.WindowsPhone8.Model.REST;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Collections.Generic;
using DraneNo.WindowsPhone8.Model.Models.Requests;

namespace DraneNo.WindowsPhone8.Model.Models
{
    /// <summary>
    /// The XML root name matches ElementName below, so XML readers and writers that use either one
    /// agree on the element.
    /// </summary>
    [XmlRoot("AppList")]
    [DataContract]
    public class AppListV3 : IBinarySerializable, INotifyPropertyChanged, IShareable, IFeaturable
    {
        public const string ElementName = "AppList";

        private ModerationStatus? _moderationStatus = null;

        /// <summary>
        /// Was this app list thanked by the current user
        /// </summary>
        private bool _thanked;

        /// <summary>
        /// Was this app list followed by the current user?
        /// If you set this watch for FollowedChanged event
        /// </summary>
        private bool _followed;

        /// <summary>
        /// Followers count of this app list
        /// If you set this watch for FollowersCountChanged event
        /// </summary>
        private int? _followersCount;

        /// <summary>
        /// The setter returns early when the value is unchanged, so FollowedChanged fires only on a
        /// real change. It raises no PropertyChanged, so only FollowedChanged subscribers hear
        /// about updates.
        /// </summary>
        [DataMember, JsonProperty]
        public bool _Followed
        {
            get
            {
                return _followed;
            }
            set
            {
                if (_followed == value)
                    return;

                _followed = value;
                if (FollowedChanged != null)
                {
                    FollowedChanged(this, value);
                }
            }
        }

        /// <summary>
        /// Same pattern as _Followed: ThankChanged gets the new value, and assigning the same value
        /// raises nothing.
        /// </summary>
        [DataMember, JsonProperty]
        public bool _Thanked
        {
            get
            {
                return _thanked;
            }
            set
            {
                if (_thanked == value)
                    return;

                _thanked = value;
                if (ThankChanged != null)
                {
                    ThankChanged(this, value);
                }
            }
        }

        [DataMember, JsonProperty]
        public string AppListId { get; set; }

        private string title;

        [DataMember, JsonProperty]
        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                // Assigning the same text is a no-op, so bindings are not refreshed needlessly.
                if (title == value)
                {
                    return;
                }
                title = value;
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged.Invoke(this, new PropertyChangedEventArgs("Title"));
                }
            }
        }

        [DataMember, JsonProperty]
        public DateTime DateCreation { get; set; }

        private UserV3 _publisher;

        [DataMember, JsonProperty]
        public UserV3 Publisher
        {
            get
            {
                return _publisher;
            }
            set
            {
                if (_publisher == value)
                    return;

                _publisher = value;
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged.Invoke(this, new PropertyChangedEventArgs("Publisher"));
                }
            }
        }

        [DataMember, JsonProperty]
        public bool Private { get; set; }

        [DataMember, JsonProperty]
        public string Description { get; set; }

        /// <summary>
        /// Applications related to this app list. Note: Only part of the related applications is returned
        /// If you need the full set of applications you need to issue an application list details request and
        /// populate the returned AppListDetails object
        /// </summary>
        [DataMember, JsonProperty]
		[XmlArrayItem("Application")]
        [XmlArray]
        public ObservableCollection<AppListItemV3> Apps { get; set; }

        private int? thanksCount;

        /// <summary>
        /// Number of thanks this app list received
        /// This should be set if updating a queried app list!
        /// </summary>
        [DataMember, JsonProperty]
        public int? ThanksCount
        {
            get
            {
                return thanksCount;
            }
            set
            {
                // Only a real change notifies. The two Valid* names are raised as well because
                // those getters read this field, and without them bound labels would keep showing
                // the old figure.
                if (thanksCount != value)
                {
                    thanksCount = value;
                    if (this.PropertyChanged != null)
                    {
                        this.PropertyChanged.Invoke(this, new PropertyChangedEventArgs("ThanksCount"));
                        this.PropertyChanged.Invoke(this, new PropertyChangedEventArgs("ValidThanksCount"));
                        this.PropertyChanged.Invoke(this, new PropertyChangedEventArgs("ValidThanksCountFormatted"));
                    }
                }
            }
        }

        /// <summary>
        /// XmlSerializer checks a property named ThanksCountSpecified to decide whether to write
        /// ThanksCount, so a null count is left out of the XML. JSON and DataContract ignore it.
        /// </summary>
        [JsonIgnore]
        [IgnoreDataMember]
        public bool ThanksCountSpecified { get { return ThanksCount != null; } }

        /// <summary>
        /// Watch for FollowersCountChanged
        /// </summary>
        [DataMember, JsonProperty]
        public int? FollowersCount
        {
            get
            {
                return _followersCount;
            }
            // FollowersCountChanged receives the new value, which can be null when the count is
            // cleared.
            set
            {
                if (_followersCount == value)
                    return;

                _followersCount = value;
                if (FollowersCountChanged != null)
                {
                    FollowersCountChanged(this, value);
                }
            }
        }

        [JsonIgnore]
        [IgnoreDataMember]
        public bool FollowersCountSpecified { get { return FollowersCount != null; } }

        [DataMember, JsonProperty]
        public bool IsDeleted { get; set; }

        private ImageV3 image;

        [DataMember, JsonProperty]
        public ImageV3 Image
        {
            get
            {
                return image;
            }
            set
            {
                if (image == value)
                {
                    return;
                }
                // The new reference is always stored. When the old and new images are both
                // non-null and Equals says they match, no notification is raised, so bindings do
                // not reload an image that is effectively the same.
                var isSameImage = image != null && value != null && image.Equals(value);
                image = value;
                if (isSameImage)
                {
                    return;
                }
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged.Invoke(this, new PropertyChangedEventArgs("Image"));
                }
            }
        }

        private int? appsCount;

        /// <summary>
        /// Number of apps in this AppList
        /// This should be set if updating a queried app list!
        /// </summary>
        [DataMember, JsonProperty]
        public int? AppsCount
        {
            get
            {
                return appsCount;
            }
            set
            {
                if (appsCount != value)
                {
                    appsCount = value;
                    if (this.PropertyChanged != null)
                    {
                        // AppsCountSpecified and both Valid* properties are derived from this
                        // field, so they are raised too to keep dependent bindings in step.
                        this.PropertyChanged.Invoke(this, new PropertyChangedEventArgs("AppsCount"));
                        this.PropertyChanged.Invoke(this, new PropertyChangedEventArgs("AppsCountSpecified"));
                        this.PropertyChanged.Invoke(this, new PropertyChangedEventArgs("ValidAppsCount"));
                        this.PropertyChanged.Invoke(this, new PropertyChangedEventArgs("ValidAppsCountFormatted"));
                    }
                }
            }
        }

        [IgnoreDataMember]
        [JsonIgnore]
        public bool AppsCountSpecified { get { return AppsCount != null; } }

        [DataMember, JsonProperty]
        public bool? IsThanked { get; set; }

        public Uri DeepLink
        {
            get { return CreateDeepLink(AppListId); }
        }

        [DataMember, JsonProperty]
        public DateTime? LastModified { get; set; }

        [JsonIgnore]
        [IgnoreDataMember]
        public bool LastModifiedSpecified { get { return LastModified != null; } }

        [DataMember, JsonProperty]
        public string ShareUrl { get; set; }

        [IgnoreDataMember]
        [XmlIgnore]
        [JsonIgnore]
        public string PublisherShareUrl { get; set; }


        /// <summary>
        /// JSON reads and writes the enum directly through this property. DataContract skips it and
        /// uses FakeModerationStatus, which carries the same data member name.
        /// </summary>
        [IgnoreDataMember, JsonProperty]
        public ModerationStatus? ModerationStatus
        {
            get
            {
                return _moderationStatus;
            }
            set
            {
                if (_moderationStatus == value)
                    return;

                _moderationStatus = value;

                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged.Invoke(this, new PropertyChangedEventArgs("ModerationStatus"));
                }
            }
        }

        /// <summary>
        /// For DataContract, the getter writes the enum name as text and writes null when no status
        /// is set.
        /// </summary>
        [DataMember(Name = "ModerationStatus")]
        [JsonIgnore]
        public string FakeModerationStatus
        {
            get
            {
                if (this.ModerationStatus == null)
                    return null;
                return this.ModerationStatus.Value.ToString();
            }
            set
            {
                // A null or unparseable string leaves the current status unchanged instead of
                // clearing it. Enum.TryParse is called without ignoreCase, so the text must match
                // a member name's casing.
                if (value == null)
                    return;
                ModerationStatus status;
                if (Enum.TryParse(value, out status))
                {
                    this.ModerationStatus = status;
                }
            }
        }

        /// <summary>
        /// The map goes category to interval to value. All three serializers ignore it, so it is
        /// empty after deserialization until SetLeaderboardValue fills it.
        /// </summary>
        [JsonIgnore]
        [IgnoreDataMember]
        [XmlIgnore]
        public Dictionary<LeaderBoardCategory, Dictionary<Interval, int>> LeaderboardValues = new Dictionary<LeaderBoardCategory, Dictionary<Interval, int>>();

        [DataMember, JsonProperty]
        public int? LeaderboardValue { get; set; }

        [JsonIgnore]
        [IgnoreDataMember]
        public int ValidThanksCount
        {
            // Clamps to zero. For example, null or -3 gives 0, and 42 gives 42.
            get { return (ThanksCount == null) || (ThanksCount.Value < 0) ? 0 : ThanksCount.Value; }
        }

        [JsonIgnore]
        [IgnoreDataMember]
        public string ValidThanksCountFormatted
        {
            get
            {
                // Null and negative counts show "0". From 1000 the count is shown in thousands
                // with one decimal, and from 1000000 in millions; M and k are literal characters
                // in the format. For example, 1500 gives "1.5k", 2345678 gives "2.3M", and 999999
                // rounds to "1000.0k". The decimal separator follows the current culture.
                var count = ThanksCount ?? 0;
                if (count < 0)
                    return "0";

                if (count >= 1000000)
                    return string.Format("{0:0.0M}", count / 1000000.0);
                if (count >= 1000)
                    return string.Format("{0:0.0k}", count / 1000.0);

                return string.Format("{0}", count);
            }
        }

        [JsonIgnore]
        [IgnoreDataMember]
        public int ValidAppsCount
        {
            get { return (AppsCount == null) || (AppsCount.Value < 0) ? 0 : AppsCount.Value; }
        }

        [IgnoreDataMember]
        [JsonIgnore]
        public string ValidAppsCountFormatted
        {
            get
            {
                // Same bands and rounding as ValidThanksCountFormatted, applied to AppsCount. For
                // example, 12000 gives "12.0k".
                var count = AppsCount ?? 0;
                if (count < 0)
                    return "0";

                if (count >= 1000000)
                    return string.Format("{0:0.0M}", count / 1000000.0);
                if (count >= 1000)
                    return string.Format("{0:0.0k}", count / 1000.0);

                return string.Format("{0}", count);
            }
        }

        public void Read(BinaryReader reader, ref int schemaVersion)
        {
            throw new NotSupportedException();
        }

        public void Write(BinaryWriter writer, int schemaVersion)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Watch for ThankChanged
        /// </summary>
        public event Action<AppListV3, bool> ThankChanged;
        public event Action<AppListV3, bool> FollowedChanged;
        public event Action<AppListV3, int?> FollowersCountChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Lets callers notify bindings for any property name, such as a derived property that
        /// changed without going through its own setter.
        /// </summary>
        public void RaisePropertyChanged(string propName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propName));
            }
        }

        public static Uri CreateDeepLink(string applistid)
        {
            // The id is URL-decoded before it is put into the path, so an id received in encoded
            // form still yields the same link. The link is rebuilt on every DeepLink read.
            return new Uri(string.Format("vellanex://applist/{0}", System.Net.HttpUtility.UrlDecode(applistid)), UriKind.Absolute);
        }

        public override int GetHashCode()
        {
            // This agrees with Equals, which also compares only AppListId, so two instances with
            // the same id hash and match alike in dictionaries and sets.
            return AppListId.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            var other = obj as AppListV3;
            if (other != null)
            {
                // Any two AppListV3 instances with equal ids are equal, including two with null
                // ids. Non-AppListV3 arguments fall back to reference equality.
                return other.AppListId == this.AppListId;
            }
            return base.Equals(obj);
        }

        public EntityType EntityType
        {
            get
            {
                return EntityType.AppList;
            }
        }

        public string EntityId
        {
            get
            {
                return AppListId;
            }
        }

        public string ShareEntityTitle
        {
            get
            {
                return Title;
            }
        }

        public string ShareEntitySecondaryTitle
        {
            get
            {
                // A missing publisher shows as "n/a". The same text is also passed as the fallback
                // argument to Safe.
                return Publisher.Safe(p => p == null ? "n/a" : p.Username, "n/a");
            }
        }

        [JsonIgnore]
        [IgnoreDataMember]
        public ImageV3 BackgroundImage
        {
            // Returns the same field as Image, so the share background always tracks the list's
            // image.
            get { return image; }
        }

        public void SetLeaderboardValue(LeaderBoardCategory leaderboard, Interval interval, int value)
        {
            // LeaderboardValues is a public field that callers can set to null, so it is recreated
            // here before use.
            if (LeaderboardValues == null)
            {
                LeaderboardValues = new Dictionary<LeaderBoardCategory, Dictionary<Interval, int>>();
            }

            Dictionary<Interval, int> intervalToValue;
            // The inner map is created when a category is first seen. The indexer assignment then
            // adds the interval or overwrites its earlier value, so the last write for a category
            // and interval pair wins.
            if (LeaderboardValues.ContainsKey(leaderboard) == false)
            {
                intervalToValue = new Dictionary<Interval, int>();
                LeaderboardValues.Add(leaderboard, intervalToValue);
            }
            else
            {
                intervalToValue = LeaderboardValues[leaderboard];
            }

            intervalToValue[interval] = value;
        }

        /// <summary>
        /// EnumMember marks each value so DataContract serialization writes it by name.
        /// </summary>
        [DataContract]
        public enum ModelType
        {
            [EnumMember]
            Standard,
            [EnumMember]
            Search,
            [EnumMember]
            Web
        }
    }
}
