namespace DraneNo.WindowsPhone8.Model.Models
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Runtime.Serialization;
    using System.Windows;
    using DraneNo.WindowsPhone8.Model.Models.Requests;
    using DraneNo.WindowsPhone8.Model.PartialClasses;
    using DraneNo.WindowsPhone8.Model.REST;
    using Microsoft.Phone.Controls;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using Newtonsoft.Json.Serialization;
    using System.Xml.Serialization;

    /// <summary>
    /// An application.
    /// </summary>
    [XmlRoot("Application")]
    [DataContract]
    public class ApplicationV3 : IBinarySerializable, INotifyPropertyChanged, IShareable, IFeaturable
    {
        /// <summary>
        /// Name that the class is serialized as using conventional <c>XmlSerializer</c>, e.g. in the XML file.
        /// Supplying it explicitly here to the <c>XmlRoot</c> attribute causes it to be ossified in case it subsequently changes.
        /// </summary>
        public const string ElementName = "Application";

        /// <summary>
        /// The (possibly not unique) display name of the application, e.g. <code>Angry Widgets</code>
        /// </summary>
        [JsonProperty]
        [XmlAttribute]
        [DataMember]
        public string Title { 
            get
            {
                return this._title;
            }
            set
            {
                // Each setter raises events only when the value actually changes, so assigning the
                // same value repeatedly sends nothing.
                if (this._title != value)
                {
                    this._title = value;
                    this.OnNotifyPropertyChanged("Title");
                }
            }
        }
        private string _title;
        
        /// <summary>
        /// Gets or sets the users rating count.
        /// </summary>
        /// <value>
        /// The user rating count.
        /// </value>
        [XmlAttribute]
        [JsonProperty]
        [DataMember]
        public int? UserRatingCount { get {
                return this._userRatingCount;
            }
            set
            {
                if (this._userRatingCount != value)
                {
                    this._userRatingCount = value;
                    this.OnNotifyPropertyChanged("UserRatingCount");
                    // UserRatingCountFormatted is computed from this value, so bindings to it are
                    // refreshed as well.
                    this.OnNotifyPropertyChanged("UserRatingCountFormatted");
                }
            }
        }
        private int? _userRatingCount;

        /// <summary>
        /// Gets the user rating count formatted.
        /// </summary>
        /// <value>
        /// The user rating count formatted.
        /// </value>
        [XmlIgnore]
        [JsonIgnore]
        [IgnoreDataMember]
        public string UserRatingCountFormatted 
        { 
            get
            {
                // Thresholds are tested largest first so that a million is not shown in thousands.
                // For example, 2,345,678 gives "(2.3M)", 1,500 gives "(1.5k)", 999 gives "(999)"
                // and null gives an empty string. Values are rounded to one decimal place using
                // the current culture's decimal separator. The M and k are literal characters in
                // the format.
                if (this.UserRatingCount.HasValue)
                {
                    if(this.UserRatingCount >= 1000000 && this.UserRatingCount.HasValue)
                    {
                        return string.Format("({0:0.0M})", (this.UserRatingCount.Value / 1000000.0));
                    }
                    else if (this.UserRatingCount >= 1000 && this.UserRatingCount.HasValue)
                    {
                        return string.Format("({0:0.0k})", (this.UserRatingCount.Value / 1000.0));
                    }
                    else
                        return string.Format("({0})", this.UserRatingCount.Value);
                }
                return string.Empty;
            } 
        }

        /// <summary>
        /// Gets or sets the average user rating.
        /// </summary>
        /// <value>
        /// The average user rating.
        /// </value>
        [DataMember]
        [XmlAttribute]
        [JsonProperty]
        public double? AverageUserRating {
            get
            {
                return this._averageUserRating;
            }
            set
            {
                if (this._averageUserRating != value)
                {
                    this._averageUserRating = value;
                    this.OnNotifyPropertyChanged("AverageUserRating");
                }
            }
        }
        private double? _averageUserRating;

        /// <summary>
        /// Gets or sets the country code.
        /// </summary>
        /// <value>
        /// The country code.
        /// </value>
        [JsonProperty]
        [DataMember]
        public string CountryCode { get; set; }

        /// <summary>
        /// Gets or sets the application unique identifier.
        /// </summary>
        /// <value>
        /// The application unique identifier.
        /// </value>
        [JsonProperty]
        [DataMember]
        [XmlAttribute]
        public Guid AppID { get; set; }

        /// <summary>
        /// Gets or sets the publisher unique identifier.
        /// </summary>
        /// <value>
        /// The publisher unique identifier.
        /// </value>
        [IgnoreDataMember]
        [JsonIgnore]
        [XmlIgnore]
        public Guid? PublisherGuid { get; set; }

        /// <summary>
        /// Whether or not this is a trial version of the application.
        /// It is nullable to allow telling the server that there is no information on whether 
        /// the app is a trial or not.
        /// </summary>
        /// <value>
        /// Set to <c>true</c> if this is a trial version of the app; set to <c>false</c> if not,
        /// and set to <c>null</c> if the client knows no information at the time of serialising.
        /// </value>
        [JsonProperty]
        [DataMember]
        public bool? IsTrial {
            get
            {
                return this._isTrial;
            }
            set
            {
                if (this._isTrial != value)
                {
                    this._isTrial = value;
                    this.OnNotifyPropertyChanged("IsTrial");
                    // DisplayPriceFormatted depends on IsTrial, IsFree and DisplayPrice, and each
                    // of their setters raises it.
                    this.OnNotifyPropertyChanged("DisplayPriceFormatted");
                }
            }
        }
        private bool? _isTrial;

        /// <summary>
        /// Whether or not <c>IsTrial</c> has been assigned a value.
        /// </summary>
        /// <value>
        /// True if the flag has been assigned a value by the server.
        /// </value>
        [IgnoreDataMember]
        [JsonIgnore]
        public bool IsTrialSpecified { get { return this.IsTrial.HasValue; } }

        /// <summary>
        /// Gets or sets the market publisher id.
        /// </summary>
        /// <value>
        /// The market publisher id.
        /// </value>
        [DataMember]
        [JsonProperty]
        [XmlAttribute]
        public string MarketPublisherId { get; set; }

        /// <summary>
        /// Gets or sets the market publisher name.
        /// </summary>
        /// <value>
        /// The market publisher name.
        /// </value>
        [DataMember]
        [JsonProperty]
        [XmlAttribute]
        public string MarketPublisherName {
            get { return _marketPublisherName; }
            set {
                if (this._marketPublisherName == value)
                {
                    return;
                }

                this._marketPublisherName = value; 
                OnNotifyPropertyChanged("MarketPublisherName");
            }
        }
        private string _marketPublisherName;

        /// <summary>
        /// Gets or sets the application image.
        /// </summary>
        /// <value>
        /// The application image.
        /// </value>
        [XmlElement]
        [JsonProperty]
        [DataMember]
        public ImageV3 AppImage
        {
            get
            {
                return _appImage;
            }
            set
            {
                if(_appImage == value)
                {
                    return;
                }

                _appImage = value;
                OnNotifyPropertyChanged("AppImage");
            }
        }
        private ImageV3 _appImage;

        /// <summary>
        /// Gets or sets the screenshots.
        /// </summary>
        /// <value>
        /// The screenshots.
        /// </value>
        [DataMember]
        [JsonProperty]
        public List<ScreenshotV3> Screenshots { get; set; }

        /// <summary>
        /// Gets or sets the version of the application.
        /// </summary>
        /// <value>
        /// The version.
        /// </value>
        [JsonProperty]
        [XmlAttribute]
        [DataMember]
        public string Version { get; set; }

        /// <summary>
        /// Gets or sets the long description from source e.g. from the application's details page in the marketplace.
        /// </summary>
        /// <value>
        /// The long description.
        /// </value>
        [DataMember]
        [JsonProperty]
        [XmlElement]
        public string LongDescription { get; set; }

        /// <summary>
        /// Gets or sets the number of included appLists
        /// </summary>
        [DataMember]
        [JsonProperty]
        public int? AppListsCount
        {
            get
            {
                return this._appListsCount;
            }
            set
            {
                if (this._appListsCount != value)
                {
                    this._appListsCount = value;
                    this.OnNotifyPropertyChanged("AppListsCount");
                    this.OnNotifyPropertyChanged("AppListsCountText");
                }
            }
        }
        private int? _appListsCount;

        /// <summary>
        /// Whether or not <c>AppListsCount</c> has been assigned a value.
        /// </summary>
        /// <value>
        /// True if the flag has been assigned a value by the server.
        /// </value>
        [IgnoreDataMember]
        [JsonIgnore]
        public bool AppListsCountSpecified { get { return this.AppListsCount.HasValue; } }

        /// <summary>
        /// Gets or sets the display price.
        /// </summary>
        /// <value>
        /// The display price.
        /// </value>
        [DataMember]
        [JsonProperty]
        public string DisplayPrice
        {
            get
            {
                return _displayPrice;
            }
            set
            {
                if (this._displayPrice == value)
                {
                    return;
                }
                this._displayPrice = value;
                this.OnNotifyPropertyChanged("DisplayPrice");
                this.OnNotifyPropertyChanged("DisplayPriceFormatted");
            }
        }

        private string _displayPrice;

        /// <summary>
        /// Gets or sets the market.
        /// </summary>
        /// <value>
        /// The market.
        /// </value>
        [Newtonsoft.Json.JsonProperty]
        [System.Runtime.Serialization.IgnoreDataMember]
        public EnumMarket? Market { get; set; }

        /// <summary>
        /// Gets or sets the market (suitable for marshalling as strings without converters).
        /// </summary>
        /// <value>
        /// The market.
        /// </value>
        [Newtonsoft.Json.JsonIgnore]
        [System.Runtime.Serialization.DataMember(Name = "Market")]
        public string FakeMarket
        {
            get
            {
                // Serialised under the data-contract name "Market" as the enum member's name, so
                // data-contract consumers need no enum converter. Returns null when Market has no
                // value.
                return Market.HasValue ? Market.Value.ToString() : null;
            }

            set
            {
                // A null value leaves Market as it was instead of clearing it.
                if (value == null)
                {
                    return;
                }
                EnumMarket result;
                // A name that does not parse leaves Market unchanged rather than throwing. This
                // overload of Enum.TryParse is case-sensitive and also accepts numeric strings,
                // which may map to values with no named member.
                if (Enum.TryParse(value, out result))
                {
                    this.Market = result;
                }
            }
        }

        /// <summary>
        /// Gets the first screenshot.
        /// </summary>
        /// <value>
        /// The first screenshot.
        /// </value>
        [Newtonsoft.Json.JsonIgnore]
        [System.Runtime.Serialization.IgnoreDataMember]
        [XmlIgnore]
        public Uri FirstScreenshotUri 
        { 
            get
            {
                // A null or empty Screenshots list yields null rather than an exception from
                // First().
                if (this.Screenshots != null && this.Screenshots.Count > 0)
                {
                    return this.Screenshots.First().Uri;
                }
                return null; // no screenshots
            }
        }

        /// <summary>
        /// selected Screenshot Uri which using for fullscreen mode
        /// </summary>
        [IgnoreDataMember]
        [JsonIgnore]
        [XmlIgnore]
        public Uri SelectedScreenshotUri
        {
            get
            {
                // A stored selection takes precedence. Otherwise the first screenshot is returned
                // without being stored, so setting null reverts to that default.
                if (this._selectedScreenshotUri != null)
                {
                    return this._selectedScreenshotUri;
                }
                if (this.Screenshots != null && this.Screenshots.Count > 0)
                {
                    // set First one
                    return this.Screenshots.First().Uri;
                }
                // no screenshots
                return null;
            }
            set
            {
                if (this._selectedScreenshotUri != value)
                {
                    this._selectedScreenshotUri = value;
                    this.OnNotifyPropertyChanged("SelectedScreenshotUri");
                }
            }
        }
        private Uri _selectedScreenshotUri;

        /// <summary>
        /// Gets the rating out of five by 0.5 increments - with some jiggery-pokery to give round figures most likely to delight.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [IgnoreDataMember]
        public string RatingShort 
        { 
            get
            {
                // internally ratings range from 0..10; but these must be interpreted as 0..5 mapped from actual star ratings 
                // i.e. internal rating of 10 is really 5 stars... internal rating of 9 is 4.5 stars... internal rating of 
                // 8 is 4 stars... etc.
                if (this.AverageUserRating / 2 > 4.5)
                    return "5";
                else if (this.AverageUserRating / 2 > 4.25)
                    return "4+";
                else if (this.AverageUserRating / 2 > 4.0)
                    return "4";
                else if (this.AverageUserRating / 2 > 3.5)
                    return "3+";
                else if (this.AverageUserRating / 2 > 3.0)
                    return "3";
                else if (this.AverageUserRating / 2 > 2.5)
                    return "2+";
                else if (this.AverageUserRating / 2 > 2.0)
                    return "2";
                else if (this.AverageUserRating / 2 > 1.5)
                    return "1+";
                else
                    return "1";
            } 
        }

        /// <summary>
        /// Gets the leaderboard values associated with this application, by leaderboard and interval.
        /// </summary>
        [JsonIgnore]
        [IgnoreDataMember]
        [XmlIgnore]
        public Dictionary<LeaderBoardCategory, Dictionary<Interval, int>> LeaderboardValues = new Dictionary<LeaderBoardCategory, Dictionary<Interval, int>>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationV3"/> class.
        /// </summary>
        public ApplicationV3()
        {
            // DisplayPrice and AppImage start non-null and stay so unless later set to null. No
            // subscribers exist yet, so the events these setters raise reach no one.
            this.DisplayPrice = string.Empty;
            this.AppImage = new ImageV3();
        }

        /// <summary>
        /// Write this instance to binary.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="schemaVersion">The schemaVersion.</param>
        /// <exception cref="NotFiniteNumberException">The serialized value is positive infinity or negative infinity.</exception>
        /// <exception cref="InvalidOperationException"> The method was called while another <see cref="BinaryWriter"/> operation was occuring.</exception>
        /// <exception cref="ArgumentNullException"> The string is <c>null</c>. </exception>
        /// <exception cref="ObjectDisposedException">The <see cref="BinaryWriter"/> is closed.</exception>
        /// <exception cref="IOException"> An I/O error occurred. </exception>
        [SuppressMessage("StyleCopPlus", "SP1307", Justification = "Cannot rely on the threading behaviour of lambdas referenced from third-party code.")]
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "The CC score is more bound to the input DTO structure than the product logic.")]
        public void Write(BinaryWriter writer, int schemaVersion)
        {
            // Nothing is written when schemaVersion is below 1. The stream carries no field names,
            // so the order of these writes is the format.
            if (schemaVersion >= 1)
            {
                writer.WriteString(this.Title);

                // AppID is stored as its string form, which the Guid(string) constructor parses
                // back.
                writer.WriteString(this.AppID.ToString());
                writer.WriteNullable(this.IsTrial);
                writer.WriteString(this.MarketPublisherId);
                writer.WriteString(this.MarketPublisherName);
                writer.Write(this.AppImage, schemaVersion);
                writer.WriteString(this.LongDescription);
                writer.WriteString(this.Version);
                writer.WriteString(this.DisplayPrice);
            }
        }

        /// <summary>
        /// Initialise from binary.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="schemaVersion">The schemaVersion.</param>
        /// <exception cref="EndOfStreamException">Point the reader was already at the end of the stream.</exception>
        /// <exception cref="ObjectDisposedException">The <see cref="BinaryReader"/> is closed.</exception>
        /// <exception cref="IOException">Some other I/O error.</exception>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "The cyclomatic complexity score reflects the complexity of the input data structure.")]
        public void Read(BinaryReader reader, ref int schemaVersion)
        {
            // Nothing is read when schemaVersion is below 1, and the fields keep their constructor
            // values (an empty DisplayPrice and a new AppImage). Each assignment goes through the
            // property setters, so subscribers receive change events while the object is being
            // read.
            if (schemaVersion >= 1)
            {
                this.Title = reader.ReadString();

                // The Guid constructor throws FormatException if the stored string is not a valid
                // Guid.
                this.AppID = new Guid(reader.ReadString());
                this.IsTrial = reader.ReadNullable<bool>();
                this.MarketPublisherId = reader.ReadString();
                this.MarketPublisherName = reader.ReadString();
                this.AppImage = reader.Read<ImageV3>(schemaVersion);
                this.LongDescription = reader.ReadString();
                this.Version = reader.ReadString();
                this.DisplayPrice = reader.ReadString();
            }
        }

        /// <summary>
        /// Converts the number to a number of string including an english grammar suffix.
        /// </summary>
        /// <param name="number">The number.</param>
        /// <returns>The same number followed by the english-grammar suffix.</returns>
        public static string ConvertNumberToNth(string number)
        {
            // number must not be null, because reading Length on null throws. An empty string is
            // returned unchanged.
            if(number.Length < 1)
            {
                return number;
            }

            char latest = number[number.Length - 1];
            // A single digit is given '0' as its tens digit, so it follows the ordinary suffix
            // rule.
            char last = number.Length > 1 ? number[number.Length - 2] : '0';
            // A tens digit of '1' sends 11, 12 and 13 (and 111, 212 and so on) through to "th".
            // For example, "1" becomes "1st", "22" becomes "22nd", "13" becomes "13th" and "103"
            // becomes "103rd".
            if (number.Length == 1 || last != '1')
            {
                switch(latest)
                {
                    case '1':
                        return number + "st";
                    case '2':
                        return number + "nd";
                    case '3':
                        return number + "rd";
                    default:
                        break;
                }
            }

            // Also reached for any last character other than 1, 2 or 3, including non-digits: "4"
            // becomes "4th" and "x" becomes "xth".
            return number + "th";
        }

        /// <summary>
        /// Returns comparison with other instantiated objects.
        /// </summary>
        /// <param name="obj">The object instance to compare to.</param>
        /// <returns>True if the app ids are equal; otherwise the base comparison.</returns>
        public override bool Equals(object obj)
        {
            // Equality rests on AppID alone, so two instances with different titles, prices or
            // ratings but the same AppID are equal. Any object that is not an ApplicationV3 falls
            // back to reference equality.
            ApplicationV3 rhs = obj as ApplicationV3;

            // the app id is unique and is the only property used in comparison
            if(rhs != null)
            {
                return rhs.AppID == this.AppID;
            }
            else
            {
                return base.Equals(obj);
            }
        }

        /// <summary>
        /// Overided to accompany the overrided <see cref="Equals(object)"/>.
        /// </summary>
        /// <returns>
        /// A hash code for the current item.
        /// </returns>
        [SuppressMessage("StyleCopPlus.StyleCopPlusRules", "SP1307:AccessibleFieldsMustBeginWithUpperCaseLetter", Justification = "Not sure why this rule should be warning on here, as the same construct is used for Equals(object) and affected by it exactly the same...")]
        public override int GetHashCode()
        {
            // Must stay consistent with Equals, which is why only AppID is hashed. AppID is
            // settable, so changing it while the instance is a key in a dictionary or hash set
            // makes it unfindable there.
            return this.AppID.GetHashCode();
        }

        #region INotifyPropertyChanged

        /// <summary>
        /// Gets or sets some comment
        /// </summary>
        [IgnoreDataMember]
        [JsonIgnore]
        [XmlIgnore]
        public string Comment 
        { 
            get
            {
                return _comment;
            }
            set
            {
                if (_comment == value)
                {
                    return;
                }
                _comment = value;
                OnNotifyPropertyChanged("Comment");

                // CommentVisibility is derived from Comment, so it is refreshed whenever Comment
                // changes.
                this.OnNotifyPropertyChanged("CommentVisibility");
            }
        }
        private string _comment;

        private PropertyChangedEventHandler propertyChangedEventHandler;

        /// <summary> 
        /// Occurs when a property value changes. 
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // Lock-free subscription. The current handler is read and combined into a new
                // delegate, which is swapped in only if the field still holds the value that was
                // read. If another thread changed it in the meantime, CompareExchange returns that
                // newer value and the loop retries with it, so no concurrent subscription is lost.
                PropertyChangedEventHandler eh = this.propertyChangedEventHandler;
                PropertyChangedEventHandler previous;
                do
                {
                    previous = eh;
                    PropertyChangedEventHandler updated = (PropertyChangedEventHandler)Delegate.Combine(previous, value);
                    eh = System.Threading.Interlocked.CompareExchange(ref this.propertyChangedEventHandler, updated, previous);
                }
                while (eh != previous);
            }
            remove
            {
                // Uses the same compare-and-swap retry as the add accessor. Removing a handler
                // that was never subscribed leaves the delegate as it was, and the loop ends after
                // one pass.
                PropertyChangedEventHandler eh = this.propertyChangedEventHandler;
                PropertyChangedEventHandler previous;
                do
                {
                    previous = eh;
                    PropertyChangedEventHandler updated = (PropertyChangedEventHandler)Delegate.Remove(previous, value);
                    eh = System.Threading.Interlocked.CompareExchange(ref this.propertyChangedEventHandler, updated, previous);
                }
                while (eh != previous);
            }
        }

        #endregion

        // Json & XML PROPERTIES //
        
        #region Json PROPERTIES

        /// <summary>
        /// Gets or sets the category rank.
        /// </summary>
        /// <value>
        /// The category rank.
        /// </value>
        [DataMember]
        [JsonProperty]
        public int? CategoryRank { get; set; }

        /// <summary>
        /// Whether or not <c>CategoryRank</c> has been assigned a value.
        /// </summary>
        /// <value>
        /// True if the flag has been assigned a value by the server.
        /// </value>
        [IgnoreDataMember]
        [JsonIgnore]
        public bool CategoryRankSpecified { get { return this.CategoryRank.HasValue; } }

        /// <summary>
        /// Gets or sets the total rank.
        /// </summary>
        /// <value>
        /// The total rank.
        /// </value>
        [DataMember]
        [JsonProperty]
        public int? TotalRank { get; set; }

        /// <summary>
        /// Whether or not <c>TotalRank</c> has been assigned a value.
        /// </summary>
        /// <value>
        /// True if the flag has been assigned a value by the server.
        /// </value>
        [IgnoreDataMember]
        [JsonIgnore]
        public bool TotalRankSpecified { get { return this.TotalRank.HasValue; } }

        /// <summary>
        /// Gets or sets the total rank free or paid.
        /// </summary>
        /// <value>
        /// The total rank free or paid.
        /// </value>
        [DataMember]
        [JsonProperty]
        public int? TotalRankFreeOrPaid { get; set; }

        /// <summary>
        /// Whether or not <c>TotalRankFreeOrPaid</c> has been assigned a value.
        /// </summary>
        /// <value>
        /// True if the flag has been assigned a value by the server.
        /// </value>
        [IgnoreDataMember]
        [JsonIgnore]
        public bool TotalRankFreeOrPaidSpecified { get { return this.TotalRankFreeOrPaid.HasValue; } }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is deleted.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is deleted; otherwise, <c>false</c>.
        /// </value>
        [DataMember]
        [JsonProperty]
        public bool? IsDeleted { get; set; }

        /// <summary>
        /// List of the public appLists including this app
        /// </summary>
        [DataMember]
        [JsonProperty]
        [XmlArray]
        public List<ListedEntryV3> AppLists
        {
            get
            {
                return this.appLists;
            }

            set
            {
                // Only the reference is compared, so adding to or removing from the same list
                // instance raises nothing. AddToAppList raises the dependent properties itself.
                if (value != this.appLists)
                {
                    this.appLists = value;
                    this.OnNotifyPropertyChanged("AppLists");
                    this.OnNotifyPropertyChanged("AppListsMax3");
                }
            }
        }
        private List<ListedEntryV3> appLists;

        /// <summary>
        /// Get the AppLists with a maximum of 3 items
        /// </summary>
        public IEnumerable<ListedEntryV3> AppListsMax3
        {
            get
            {
                if (this.AppLists == null)
                {
                    return Enumerable.Empty<ListedEntryV3>();
                }

                // Take(3) is lazy, so the result reflects the list's contents when it is
                // enumerated, not when this getter ran.
                return this.AppLists.Take(3);
            }
        }

        /// <summary>
        /// Gets or sets the web reviews.
        /// </summary>
        [XmlArray]
        [JsonProperty]
        [DataMember]
        public List<WebReviewV3> WebReviews { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is free.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is free; otherwise, <c>false</c>.
        /// </value>
        [DataMember]
        [JsonProperty]
        public bool? IsFree
        {
            get
            {
                return this._isFree;
            }
            set
            {
                if (this._isFree != value)
                {
                    this._isFree = value;
                    this.OnNotifyPropertyChanged("IsFree");
                    this.OnNotifyPropertyChanged("DisplayPriceFormatted");
                }
            }
        }
        private bool? _isFree;
        /// <summary>
        /// Whether or not <c>IsFree</c> has been assigned a value.
        /// </summary>
        /// <value>
        /// True if the flag has been assigned a value by the server.
        /// </value>
        [IgnoreDataMember]
        [JsonIgnore]
        public bool IsFreeSpecified { get { return this.IsFree.HasValue; } }

        
        /// <summary>
        /// Gets or sets the web reviews count.
        /// </summary>
        /// <value>
        /// The web reviews count.
        /// </value>
        [DataMember]
        [JsonProperty]
        public int? WebReviewsCount { get; set; }
        /// <summary>
        /// Whether or not <c>WebReviewsCount</c> has been assigned a value.
        /// </summary>
        /// <value>
        /// True if the flag has been assigned a value by the server.
        /// </value>
        [IgnoreDataMember]
        [JsonIgnore]
        public bool WebReviewsCountSpecified { get { return this.WebReviewsCount.HasValue; } }
        


        /// <summary>
        /// Gets or sets the platform.
        /// </summary>
        /// <value>
        /// The platform.
        /// </value>
        [DataMember]
        [JsonProperty]
        public string Platform { get; set; }

        /// <summary>
        /// Gets or sets the install uri.
        /// </summary>
        [DataMember]
        [JsonProperty]
        public string DownloadUrl { get; set; }
        /// <summary>
        /// Gets or sets the share uri.
        /// </summary>
        [DataMember]
        [JsonProperty]
        public string ShareUrl { get; set; }

        /// <summary>
        /// Gets or sets the temporary comment.
        /// </summary>
        /// <value>
        /// The temporary comment.
        /// </value>
        [JsonIgnore]
        [XmlIgnore]
        [IgnoreDataMember]
        public string TmpComment { get; set; }

        /// <summary>
        /// Gets the app lists count as a string.
        /// </summary>
        /// <returns>A formatted string.</returns>
        [XmlIgnore]
        [IgnoreDataMember]
        [JsonIgnore]
        public string AppListsCountStr
        {
            get
            {
                // Counts of 0 and 1, and negatives, read "list"; 2 and up read "lists"; null reads
                // "n/a". For example, 1 gives "1 list" and 5 gives "5 lists".
                return this.AppListsCount.HasValue ? (this.AppListsCount.Value < 2 ? string.Format("{0} list", this.AppListsCount.Value) : string.Format("{0} lists", this.AppListsCount.Value)) : "n/a";
            }
        }

        #endregion

        /// <summary>
        /// Gets the deep link.
        /// </summary>
        /// <value>
        /// The deep link.
        /// </value>
        public Uri DeepLink
        {
            get { return CreateDeepLink(this.AppID); }
        }

        /// <summary>
        /// Creates a new deep link for an app to open.
        /// </summary>
        /// <param name="appid">The id of the app the deep link is to be created for.</param>
        /// <returns>A deep link for the app.</returns>
        public static Uri CreateDeepLink(Guid appid)
        {
            // The Guid's standard string form is URL-encoded and placed after a fixed custom
            // scheme. The result is always an absolute URI.
            return new Uri(string.Format("vellanex://app/{0}", System.Net.HttpUtility.UrlEncode(appid.ToString())), UriKind.Absolute);
        }

        /// <summary>
        /// Gets or sets the background image from BE (for DVLUP apps, for example).
        /// </summary>
        [JsonProperty(PropertyName = "BackgroundImage")]
        [DataMember(Name = "BackgroundImage")]
        public ImageV3 BackgroundImageFromBE { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is a DVLUP app.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is a DVLUP app; otherwise, <c>false</c>.
        /// </value>
        [DataMember]
        [JsonProperty]
        public bool IsDVLUPApp { get; set; }

        /// <summary>
        /// Additional DVLUP information.
        /// </summary>
        [DataMember]
        [JsonProperty]
        public DVLUPInfo DVLUPInfo { get; set; }

        /// <summary>
        /// Gets or sets the leaderboard value.
        /// </summary>
        [DataMember]
        [JsonProperty]
        public int? LeaderboardValue { get; set; }

        /// <summary>
        /// Sets a leaderboard value associated with this application (will result in
        /// a visible leaderboard position indicator if the current leaderboard control setting is appropriate).
        /// </summary>
        /// <param name="leaderboard">The leaderboard.</param>
        /// <param name="interval">The time interval the value represents.</param>
        /// <param name="value">The integer value; typically a count of something.</param>
        public void SetLeaderboardValue(LeaderBoardCategory leaderboard, Interval interval, int value)
        {
            // LeaderboardValues is a public field and can be set to null from outside, so it is
            // recreated on demand.
            if (this.LeaderboardValues == null)
            {
                this.LeaderboardValues = new Dictionary<LeaderBoardCategory, Dictionary<Interval, int>>();
            }

            Dictionary<Interval, int> v;
            if (!this.LeaderboardValues.ContainsKey(leaderboard))
            {
                v = new Dictionary<Interval, int>();
                this.LeaderboardValues.Add(leaderboard, v);
            }
            else
            {
                v = this.LeaderboardValues[leaderboard];
            }

            // Overwrites any earlier value for the same leaderboard and interval. Nothing here
            // raises PropertyChanged.
            v[interval] = value;
        }

        /// <summary>
        /// Gets the application image token to prime the thumbnail with - typically a file path to be used for the thumbnail image or some special identifier such as a book image.
        /// </summary>
        [DataMember]
        [JsonProperty]
        [XmlAttribute]
        public string ThumbnailToken { get; set; }

        /// <summary>
        /// Adds to app lists.
        /// </summary>
        /// <param name="newAppList">List to add.</param>
        public void AddToAppList(ListedEntryV3 newAppList)
        {
            // AppLists must be non-null here, since Insert on a null list throws. The new entry
            // goes first so that it appears within AppListsMax3.
            this.AppLists.Insert(0, newAppList); // put it on the top of the list
            // If AppListsCount is null it stays null, because adding to a null int? yields null.
            // Otherwise its setter already raises AppListsCount and AppListsCountText, and the
            // explicit raises below cover the remaining dependent properties.
            this.AppListsCount += 1;

            this.OnNotifyPropertyChanged("AppListsCount");
            this.OnNotifyPropertyChanged("AppListsCountSpecified");
            this.OnNotifyPropertyChanged("AppListsCountStr");
            this.OnNotifyPropertyChanged("AppListsMax3");
            this.OnNotifyPropertyChanged("ButtonMoreVisibility");
        }

        /// <summary>
        /// Decides whether or not the More button should be visible.
        /// </summary>
        /// <value>
        /// A value indicating whether or not the More button should be visible.
        /// </value>
        public Visibility ButtonMoreVisibility
        {
            // A null AppListsCount fails both comparisons and collapses the button. The button is
            // Visible only when the count exceeds 3 and also exceeds the loaded entries shown, of
            // which there are at most 3. A count of 5 with 2 loaded entries shows it; a count of 3
            // never does.
            get
            {
                // the button is shown if there are more than 3 lists and more lists than those displayed
                if (this.AppListsCount <= 0)
                {
                    return Visibility.Collapsed;
                }
                else if (this.AppListsCount > this.AppListsMax3.Count() && this.AppListsCount > 3)
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Decides whether or not the "Listed In" info should be visible. 
        /// </summary>
        /// <value>
        /// A value indicating whether or not the "Listed In" info should be visible. 
        /// </value>
        public Visibility ListedVisibility
        {
            // Comparisons with a null AppListsCount are false, so an unknown count shows the
            // indicator. Zero and negative counts hide it.
            get
            {
                // the indicator is hidden only if the app lists count is known to be zero
                if (this.AppListsCount <= 0)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Decides whether or not the "Comment" info should be visible. 
        /// </summary>
        /// <value>
        /// A value indicating whether or not the "Comment" info should be visible. 
        /// </value>
        public Visibility CommentVisibility
        {
            get
            {
                // the indicator is shown if there are a comment
                if (string.IsNullOrEmpty(this.Comment))
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Raise the notify property change event.
        /// </summary>
        private void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Raises the event synchronously on the calling thread. Code that may run off the UI
            // thread has to marshal first, as RecomputeIsInstalled does.
            if (this.propertyChangedEventHandler != null)
            {
                this.propertyChangedEventHandler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Gets the lists count text.
        /// </summary>
        /// <value>
        /// A formatted string representing the lists count.
        /// </value>
        [SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations", Justification = "I can't see any reason why a get accessor of a known numeric type may independently throw an exception: do you have any reason?")]
        public string AppListsCountText
        {
            get
            {
                //Showing App list count value in the uploaded icon. 
                //It also shows the number of public lists that include that app, up to 999, then 999+

                if (!this.AppListsCount.HasValue)
                {
                    // An unknown count gives an empty string rather than "0".
                    return "";
                }

                var count = this.AppListsCount.Value;
                if (count > 999)
                {
                    return "999+";
                }

                return count.ToString();
            }
        }

        #region IShareable Members

        /// <summary>
        /// Gets the type of the entity.
        /// </summary>
        /// <value>
        /// The type of the entity.
        /// </value>
        public EntityType EntityType { get { return EntityType.App; } }

        /// <summary>
        /// Gets the entity id.
        /// </summary>
        /// <value>
        /// The entity id.
        /// </value>
        public string EntityId { get { return this.AppID.ToString(); } }

        /// <summary>
        /// Gets the title.
        /// </summary>
        /// <value>
        /// The title.
        /// </value>
        public string ShareEntityTitle { get { return this.Title; } }

        /// <summary>
        /// Gets the secondary title.
        /// </summary>
        /// <value>
        /// The secondary title.
        /// </value>
        public string ShareEntitySecondaryTitle { get { return null; } }

        /// <summary>
        /// Null means the package manager has not been queried yet. The field is attributed to be
        /// left out by the JSON and data-contract serialisers.
        /// </summary>
        [IgnoreDataMember]
        [JsonIgnore]
        private bool? isInstalled = null;
        /// <summary>
        /// Gets a value indicating whether this instance is installed.
        /// <para>
        ///     Cached for performance lookups as it won't change during the app's lifetime, and if it does we want to show the old value until the app restart.
        /// </para>
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is installed; otherwise, <c>false</c>.
        /// </value>
        public bool IsInstalled
        {
            get
            {
                // Queried once and cached for the life of this instance. Only RecomputeIsInstalled
                // replaces the cached value.
                if (!this.isInstalled.HasValue)
                {
                    this.isInstalled = InstalledPackagesManager.IsInstalled(this.AppID);
                }

                return this.isInstalled.Value;
            }
        }

        /// <summary>
        /// Queries the package manager if this application is installed and queues a <seealso cref="INotifyPropertyChanged.PropertyChanged"/> 
        /// event on the UI thread if the <seealso cref="IsInstalled"/> was different to the indicated state.
        /// </summary>
        public void RecomputeIsInstalled()
        {
            // Queries the package manager on every call, unlike IsInstalled, which queries it only
            // once.
            bool isInstalled = InstalledPackagesManager.IsInstalled(this.AppID);

            // The first call, with nothing cached yet, always notifies. The cache is written on
            // the calling thread before the event is queued, so a handler that reads IsInstalled
            // sees the new value.
            if (!this.isInstalled.HasValue || this.isInstalled != isInstalled)
            {
                this.isInstalled = isInstalled;
                // PropertyChanged is queued onto the UI dispatcher so bound controls update on
                // their own thread. BeginInvoke returns without waiting for the handlers to run.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    OnNotifyPropertyChanged("IsInstalled");
                });
            }
        }

        #endregion

        // THIS SECTION IS FOR FEATUREABLE ITEMS //
        #region IFeaturable Members

        /// <summary>
        /// Gets the an image URI.
        /// </summary>
        [IgnoreDataMember]
        [JsonIgnore]
        public ImageV3 BackgroundImage 
        { 
            get 
            {
                // Priority is an explicitly supplied background first, then the first screenshot,
                // then null.
                if (this.BackgroundImageFromBE != null)
                {
                    return this.BackgroundImageFromBE;
                }

                if (this.Screenshots != null && this.Screenshots.Count > 0)
                {
                    return this.Screenshots.First();
                }

                return null;
            }
        }
        
        /// <summary>
        /// Gets a display emphasis.
        /// </summary>
        [IgnoreDataMember]
        [JsonIgnore]
        public string DisplayPriceFormatted
        {
            get
            {
                // Free takes priority over trial, so a free trial shows only the free label. A
                // null flag counts as not set.
                if (this.IsFree.HasValue && this.IsFree == true)
                {
                    // ToLower uses the current culture.
                    return AppResources.APP_Price_Free.ToLower();
                }
                else if (this.IsTrial.HasValue && this.IsTrial == true)
                {
                    return string.Format(AppResources.APP_PriceWithTrial, this.DisplayPrice);
                }
                else
                {
                    // A null DisplayPrice formats as an empty string.
                    return string.Format("{0}", this.DisplayPrice);
                }
            }
        }

        #endregion
    }
}
