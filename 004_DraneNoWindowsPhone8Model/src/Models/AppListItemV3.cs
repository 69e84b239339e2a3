/*
 * A bindable model for one entry in an app list. It is serialized through Newtonsoft JSON,
 * DataContract and XmlSerializer, and it raises PropertyChanged so bound views can refresh. The
 * setters for Comment, the counters and the reaction flags raise events only when the value really
 * changes. Some of them also announce display strings that are derived from them. The derived
 * strings are recomputed on every read. Most of them carry ignore attributes, so they stay out of
 * the serialized output.
 */
using System;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using System.ComponentModel;
using DraneNo.WindowsPhone8.Model.PartialClasses;

namespace DraneNo.WindowsPhone8.Model.Models
{
    ///
    /// <summary>
    /// App history item
    /// </summary>
    [DataContract]
    [XmlRoot("AppListItem")]
    public class AppListItemV3 : INotifyPropertyChanged
    {
        #region Properties

        ///
        /// <summary>
        /// App list ID
        /// </summary>
        [JsonProperty]
        [DataMember]
        public Guid AppListItemId { get; set; }

        ///
        /// <summary>
        /// Application
        /// </summary>
        [JsonProperty]
        [DataMember]
        public ApplicationV3 Application { get; set; }

        /// <summary>
        /// Backing field for Comment. CommentWithQuoteMarks reads this value through Comment.
        /// </summary>
        private string comment;
        ///
        /// <summary>
        /// Comment
        /// </summary>
        [DataMember]
        [JsonProperty]
        public string Comment
        {
            get
            {
                return comment;
            }
            set
            {
                // The equality guard means assigning the same text again raises no events, so
                // bound views are not refreshed for nothing.
                if (comment == value)
                    return;

                comment = value;
                // CommentWithQuoteMarks has no setter of its own. It is announced here because its
                // text is built from Comment.
                OnNotifyPropertyChanged("Comment");
                OnNotifyPropertyChanged("CommentWithQuoteMarks");
            }
        }

        ///
        /// <summary>
        /// Url/link
        /// </summary>
        [DataMember]
        [JsonProperty]
        public string Url { get; set; }

        ///
        /// <summary>
        /// Elapsed time after creation.
        /// (depending on how much time has passed, shown in hours, days or weeks)
        /// </summary>
        [JsonIgnore]
        [IgnoreDataMember]
        [XmlIgnore]
        public string ElapsedTime
        {
            get
            {
                DateTime today = DateTime.UtcNow;
                // A null CreationDate is replaced by the current time, so the span is about zero
                // and the result is "0h". A CreationDate in the future gives a negative span,
                // which falls into the hours branch, for example "-3h".
                TimeSpan span = today.Subtract(CreationDate ?? DateTime.UtcNow);

                // The "0" format rounds to a whole number. For example, 30 hours is not below 24
                // hours, and 1.25 days formats as "1d". Likewise, 6.8 days formats as "7d".
                if (span.TotalHours < 24)
                {
                    return string.Format("{0:0}h", span.TotalHours);
                }
                else if (span.TotalDays < 7)
                {
                    return string.Format("{0:0}d", span.TotalDays);
                }
                else if (span.TotalDays < 31)
                {
                    // Spans from 7 up to 31 days are shown in weeks. For example, 10 days gives 10
                    // / 7 ≈ 1.43, which formats as "1w".
                    return string.Format("{0:0}w", span.TotalDays / 7);
                }
                else
                {
                    // Spans of 31 days or more are also shown in weeks, so 70 days formats as
                    // "10w".
                    return string.Format("{0:0}w", span.TotalDays / 7);
                }
            }
        }

        ///
        /// <summary>
        /// App list that contains this app list item
        /// (original is the app list in which this app has been added first)
        /// </summary>
        [DataMember]
        [JsonProperty]
        public AppListV3 OriginalAppList { get; set; }


        ///<summary>
        ///Narudzbina u listi
        ///</summary>
        [DataMember]
        [JsonProperty]
        public int? Order { get; set; }

        /// <summary>
        /// XmlSerializer reads an XxxSpecified property to decide whether to write member Xxx.
        /// Order is therefore left out of the XML whenever it is null.
        /// </summary>
        [IgnoreDataMember]
        [JsonIgnore]
        public bool OrderSpecified { get { return Order.HasValue; } }

        ///
        /// <summary>
        /// ID of the list this app list item belongs to.
        /// </summary>
        [JsonProperty]
        [DataMember]
        public string AppListId { get; set; }

        /// <summary>
        /// With this flag, AppListId is omitted from the XML when it is null.
        /// </summary>
        [JsonIgnore]
        [IgnoreDataMember]
        public bool AppListIdSpecified { get { return AppListId != null; } }

        ///
        /// <summary>
        /// Title of the list this system app list item belongs to.
        /// </summary>
        [JsonProperty]
        [DataMember]
        public string AppListTitle { get; set; }

        ///
        /// <summary>
        /// Original app list item id (if the app was originaly added to some other list)
        /// </summary>
        [JsonProperty]
        [DataMember]
        public Guid? OriginalAppListItemId { get; set; }

        /// <summary>
        /// With this flag, OriginalAppListItemId is omitted from the XML when it has no value.
        /// </summary>
        [JsonIgnore]
        [IgnoreDataMember]
        public bool OriginalAppListItemIdSpecified { get { return OriginalAppListItemId.HasValue; } }

        ///
        /// <summary>
        /// Attached web review
        /// </summary>
        [JsonProperty]
        [DataMember]
        public WebReviewV3 AttachedWebReview { get; set; }

        ///
        /// <summary>
        /// User that created the list item.
        /// </summary>
        [JsonProperty]
        [DataMember]
        public UserV3 Publisher { get; set; }

        /// <summary>
        /// This is a plain auto-property, so setting it raises no PropertyChanged. Views bound to
        /// ElapsedTime or TimeAgo only update when they read those properties again.
        /// </summary>
        [JsonProperty]
        [DataMember]
        public DateTime? CreationDate { get; set; }

        [JsonProperty]
        [DataMember]
        public string ShareUrl { get; set; }

        /// <summary>
        /// Public backing field for CommentsCount. Writing to it directly bypasses the
        /// notifications that the setter raises.
        /// </summary>
        public int? commentsCount = null;
        ///
        /// <summary>
        /// Number of comments on appListitem
        /// </summary>
        [DataMember]
        [JsonProperty]
        public int? CommentsCount
        {
            get
            {
                return commentsCount;
            }
            set
            {
                // The comparison is between nullable values. Going from null to 0 therefore counts
                // as a change and raises all three events.
                if (commentsCount != value)
                {
                    commentsCount = value;
                    // VerboseCommentsCount and VerboseCommentsCountZero are derived from this
                    // count, so they are announced together with it.
                    OnNotifyPropertyChanged("CommentsCount");
                    OnNotifyPropertyChanged("VerboseCommentsCount");
                    OnNotifyPropertyChanged("VerboseCommentsCountZero");
                }
            }
        }

        [IgnoreDataMember]
        [XmlIgnore]
        [JsonIgnore]
        public string VerboseCommentsCount
        {
            get
            {
                // Null and zero both yield an empty string. A count of 1 uses the singular
                // resource, and any other count uses the plural resource, formatted with that
                // number, for example 5.
                if (CommentsCount == null || CommentsCount == 0)
                {
                    return string.Empty;
                }
                else if (CommentsCount == 1)
                {
                    return string.Format(AppResources.FEED_CommentsCntSr, CommentsCount);
                }
                else
                {
                    return string.Format(AppResources.FEED_CommentsCntPl, CommentsCount);

                }
            }
        }

        [IgnoreDataMember]
        [JsonIgnore]
        [XmlIgnore]
        public string VerboseCommentsCountZero
        {
            get
            {
                // Same branching as VerboseCommentsCount. The only difference is that null or zero
                // returns the FEED_Comments label instead of an empty string.
                if (CommentsCount == null || CommentsCount == 0)
                {
                    return AppResources.FEED_Comments;
                }
                else if (CommentsCount == 1)
                {
                    return string.Format(AppResources.FEED_CommentsCntSr, CommentsCount);
                }
                else
                {
                    return string.Format(AppResources.FEED_CommentsCntPl, CommentsCount);

                }
            }
        }

        /// <summary>
        /// Public backing field for LikesCount. Direct writes skip the notifications raised by the
        /// setter.
        /// </summary>
        public int? likesCount = null;

        ///
        /// <summary>
        /// Number of likes on appListitem
        /// </summary>
        [JsonProperty]
        [DataMember]
        public int? LikesCount
        {
            get
            {
                return likesCount;
            }
            set
            {
                // The nullable comparison treats null and 0 as different, so that change is
                // announced too.
                if (likesCount != value)
                {
                    likesCount = value;
                    // The two Verbose likes strings are derived from this count, so they are
                    // raised together with it.
                    OnNotifyPropertyChanged("LikesCount");
                    OnNotifyPropertyChanged("VerboseLikesCount");
                    OnNotifyPropertyChanged("VerboseLikesCountZero");
                }
            }
        }

        [IgnoreDataMember]
        [XmlIgnore]
        [JsonIgnore]
        public string VerboseLikesCount
        {
            get
            {
                // Null or zero gives an empty string. A count of 1 gives the singular resource,
                // and any larger or negative count gives the plural resource, formatted with the
                // value.
                if (LikesCount == null || LikesCount == 0)
                {
                    return string.Empty;
                }
                else if (LikesCount == 1)
                {
                    return string.Format(AppResources.FEED_LikesCntSr, LikesCount);
                }
                else
                {
                    return string.Format(AppResources.FEED_LikesCntPl, LikesCount);

                }
            }
        }

        [IgnoreDataMember]
        [JsonIgnore]
        [XmlIgnore]
        public string VerboseLikesCountZero
        {
            get
            {
                // Mirrors VerboseLikesCount, except that null or zero shows the FEED_Likes label.
                if (LikesCount == null || LikesCount == 0)
                {
                    return AppResources.FEED_Likes;
                }
                else if (LikesCount == 1)
                {
                    return string.Format(AppResources.FEED_LikesCntSr, LikesCount);
                }
                else
                {
                    return string.Format(AppResources.FEED_LikesCntPl, LikesCount);

                }
            }
        }

        /// <summary>
        /// Starts false, so a new item shows as not liked until it is deserialized or set.
        /// </summary>
        private bool isLiked = false;

        [JsonProperty]
        [DataMember]
        public bool IsLiked
        {
            get
            {
                return isLiked;
            }
            set
            {
                if (isLiked != value)
                {
                    isLiked = value;
                    OnNotifyPropertyChanged("IsLiked");
                }
            }
        }

        /// <summary>
        /// Starts false. It is serialized alongside IsLiked, but the two flags are independent:
        /// neither setter changes the other.
        /// </summary>
        private bool isDisliked = false;

        [JsonProperty]
        [DataMember]
        public bool IsDisliked
        {
            get
            {
                return isDisliked;
            }
            set
            {
                if (isDisliked != value)
                {
                    isDisliked = value;
                    OnNotifyPropertyChanged("IsDisliked");
                }
            }
        }

        /// <summary>
        /// Display text for the dislike state. It is excluded from all three serializers, so it
        /// always starts from the field initializer at the bottom of the class.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        [IgnoreDataMember]
        public string DislikedSentence
        {
            get { return dislikedSentence; }
            set
            {
                if (dislikedSentence != value)
                {
                    dislikedSentence = value;
                    OnNotifyPropertyChanged("DislikedSentence");
                }
            }
        }

        /// <summary>
        /// Starts false and is serialized with the other reaction flags.
        /// </summary>
        private bool isCommented = false;

        [JsonProperty]
        [DataMember]
        public bool IsCommented
        {
            get
            {
                return isCommented;
            }
            set
            {
                if (isCommented != value)
                {
                    isCommented = value;
                    OnNotifyPropertyChanged("IsCommented");
                }
            }
        }

        /// <summary>
        /// A UI-only flag that is excluded from every serializer. It starts false on each new or
        /// deserialized instance.
        /// </summary>
        private bool showDislikedUndoNotice = false;

        [JsonIgnore]
        [IgnoreDataMember]
        [XmlIgnore]
        public bool ShowDislikedUndoNotice
        {
            get
            {
                return showDislikedUndoNotice;
            }
            set
            {
                if (showDislikedUndoNotice != value)
                {
                    showDislikedUndoNotice = value;
                    OnNotifyPropertyChanged("ShowDislikedUndoNotice");
                }
            }
        }

        /// <summary>
        /// Initialized from the FEED_Dislike resource when the object is constructed.
        /// DislikedSentence returns this value until something assigns a different one.
        /// </summary>
        private string dislikedSentence = AppResources.FEED_Dislike;

        ///
        /// <summary>
        /// Appllist to which this app list item relates
        /// </summary>
        [JsonProperty]
        [DataMember]
        public AppListV3 AppList { get; set; }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The named event is raised with this item as sender. Nothing happens when no handler is
        /// attached.
        /// </summary>
        private void OnNotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public string CommentWithQuoteMarks
        {
            get
            {
                // A null or empty comment returns an empty string with no quote marks, so the view
                // shows nothing rather than a pair of quotes.
                if (string.IsNullOrEmpty(Comment))
                {
                    return string.Empty;
                }

                // Wraps the comment in double quotes. For example, a Comment of Great app becomes
                // "Great app" with the quotes included.
                var sb = new StringBuilder();
                sb.Append("\"");
                sb.Append(Comment);
                sb.Append("\"");
                return sb.ToString();
            }
        }

        [XmlIgnore]
        [IgnoreDataMember]
        [JsonIgnore]
        public string TimeAgo
        {
            get
            {
                // Passes the nullable CreationDate straight to TimeAgo.Get. The result is
                // recomputed on every read.
                return DraneNo.WindowsPhone8.Model.PartialClasses.TimeAgo.Get(this.CreationDate);
            }
        }
    }
}
