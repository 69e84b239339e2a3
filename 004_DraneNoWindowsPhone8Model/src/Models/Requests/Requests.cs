namespace DraneNo.WindowsPhone8.Model.Models.Requests {
    using DraneNo.WindowsPhone8.Model.REST;
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;
    using Newtonsoft.Json;

    
    /// <summary>
    /// Only valid on fields; the request properties shown here cannot carry it.
    /// </summary>
    [global::System.AttributeUsage(AttributeTargets.Field)]
    public class CommonPlatformAttribute : Attribute {
    }



    public class AddAppsOnMyPhoneRequest : PersonalizedRequest {
        public List<Guid> AppIds { get; set; }
    }

    public class AddSharedAppRequest : PersonalizedRequest {
        /// <summary>
        /// XmlArray on a single Guid has no list to wrap.
        /// </summary>
        [Required, JsonProperty, XmlArray]
        public Guid AppId { get; set; }
    }

    /// <summary>
    /// Represents a request to create a new comment on a web review
    /// </summary>
    public class AddWebReviewRequest : PersonalizedRequest {
        /// <summary>
        /// Gets or sets the URL of the web review
        /// </summary>
        [Required]
        public string Url { get; set; }
        /// <summary>
        /// Gets or sets the ID of the app to which the web review belongs
        /// </summary>
        [Required]
        public Guid AppID { get; set; }

        /// <summary>
        /// Gets or sets the title of the web review
        /// </summary>
        [Required]
        public string Title { get; set; }
    }

    public class ApplicationRequest : PersonalizedRequest {
        [Required]
        public Guid AppID { get; set; }
    }

    public class AppDeeplinkRequest : ApplicationRequest {
        /// <summary>
        /// The source from where the listing page is coming
        /// </summary>
        public string Origin { get; set; }
    }


    public class AppDetail {
        [Required]
        public Guid AppId { get; set; }
        [Required]
        public string CountryCode { get; set; }
        [Required]
        public string Comment { get; set; }
        [Required]
        public int Order { get; set; }
    }


    public class AppDetailsRequest : ApplicationRequest {
        /// <summary>
        /// Both paging pairs default to the first page of 20 items; callers may set them to null to
        /// leave them out.
        /// </summary>
        public AppDetailsRequest() {
            this.ListsPageIndex = 0;
            this.ListsPageSize = 20;
            this.WebReviewsPageIndex = 0;
            this.WebReviewsPageSize = 20;
        }

        public int? ListsPageIndex { get; set; }

        public int? ListsPageSize { get; set; }

        public int? WebReviewsPageIndex { get; set; }

        public int? WebReviewsPageSize { get; set; }

        public bool Test { get; set; }
    }

    /// <summary>
    /// Represents an application installation instance
    /// </summary>
    public class ApplicationInstallation : IBinarySerializable {
        /// <summary>
        /// The application ID
        /// </summary>
        public Guid AppId { get; set; }

        /// <summary>
        /// The installation date time
        /// </summary>
        public DateTime InstallDate { get; set; }
        /// <summary>
        /// Reads fields in the same order Write writes them; the schemaVersion argument is not used
        /// for either.
        /// </summary>
        public void Read(System.IO.BinaryReader reader, ref int schemaVersion) {
            this.AppId = reader.ReadGuid();
            this.InstallDate = reader.ReadDateTime();
        }

        public void Write(System.IO.BinaryWriter writer, int schemaVersion) {
            writer.WriteGuid(this.AppId);
            // The date is written through a BinaryWriter overload that ReadDateTime must read back
            // in the matching format.
            writer.Write(this.InstallDate);
        }
    }


    public class ApplicationSearchRequest : RequestBaseV3 {
    }

    public class AppListDetailsRequest : PersonalizedRequest {
        [Required, JsonProperty, XmlArray]
        public List<string> AppListIds { get; set; }

        public AppListDetailsRequest() {
            // The list starts empty rather than null, so callers can add IDs directly.
            this.AppListIds = new List<string>();
        }

        [JsonProperty, XmlArray, Optional]
        public int? ThanksPageSize { get; set; }

        [JsonProperty, XmlArray, Optional]
        public int? ThanksPageIndex { get; set; }
    }

    public class AppListItemRequest : PersonalizedRequest {
        [JsonProperty]
        public string AppListId { get; set; }
        [JsonProperty]
        public Guid? PublisherId { get; set; }
        [Required, JsonProperty]
        public Guid AppListItemId { get; set; }
    }

    public class AppListOperationRequest : PersonalizedRequest {
        public string AppListId { get; set; }

        public Guid AppId { get; set; }

        public string Comment { get; set; }

        public Guid? OriginalAppListItem { get; set; }

        public string OriginalAppListId { get; set; }

        public string Url { get; set; }

        public string AttachedWebReviewUrl { get; set; }

        public string AttachedWebReviewTitle { get; set; }
    }

    public class AppStoreSearchRequest : PersonalizedRequest {
        [Required]
        public string Keyword { get; set; }
        /// <summary>
        /// Required is placed on nullable page values, so they must be set explicitly; null means
        /// the value was not given.
        /// </summary>
        [Required]
        public int? PageSize { get; set; }
        [Required]
        public int? PageIndex { get; set; }
    }

    public class AttachToFacebookRequest : PersonalizedRequest {
        [Required]
        public string FacebookToken { get; set; }
    }

    /// <summary>
    /// Changes the general settings on the user object
    /// </summary>
    public class ChangeSettingsRequest : PersonalizedRequest {
        public int MyProperty { get; set; }
    }

    public class ChangeUserSettingsRequest : PersonalizedRequest {
        /// <summary>
        /// The settings go in the request content as JSON instead of as separate request
        /// parameters.
        /// </summary>
        [RequestContent]
        public JsonContent<UserSettingsV3> Settings { get; set; }
    }

    public class CloneAppListRequest : PersonalizedRequest {
        [Required, JsonProperty, XmlArray]
        public string AppListId { get; set; }
    }

    public class CommentRequest : AppListItemRequest {
        /// <summary>
        /// Takes AppListId, PublisherId and AppListItemId from AppListItemRequest to identify the
        /// item that owns the comment.
        /// </summary>
        [Required, JsonProperty]
        public Guid CommentId { get; set; }
    }

    public class CompanionLoginRequest : RequestBaseV3 {
        [Required]
        public string Username { get; set; }
        [Required]
        public string PasswordHash { get; set; }
    }

    public class CoverImageRequest : RequestBaseV3 {
    }

    public class CreateCommentRequest : AppListItemRequest {
        public string Text { get; set; }
    }

    public class CreateListRequest : PersonalizedRequest {
        /// <summary>
        /// Gets or sets the title of the list
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the description of the list
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets whether the list is private or not.
        /// </summary>
        public bool? Private { get; set; }

        /// <summary>
        /// Gets or sets the 2 letter ISO language code representing the language of the list
        /// </summary>
        public string Language { get; set; }

        /// <summary>
        /// Gets or sets the max 8 characters market code to which the list belongs (for example en-US)
        /// </summary>
        public string Location { get; set; }

        /// <summary>
        /// Gets or sets the hashtags of the app list.
        /// </summary>
        public string HashTags { get; set; }
    }

    public class DeleteListRequest : PersonalizedRequest {
        [Required]
        public string AppListId { get; set; }
    }

    public class NotificationGroupRequest : PersonalizedRequest {
        [Required]
        public string GroupId { get; set; }
    }

    /// <summary>
    /// Represents the request to request a user to be deleted (only admin uses)
    /// </summary>
    public class DeleteUserRequest : PersonalizedRequest {
        /// <summary>
        /// Gets or sets the user ID to delete
        /// </summary>
        public Guid UserId { get; set; }
    }

    /// <summary>
    /// Represents a request to delete a web review
    /// </summary>
    public class DeleteWebReviewRequest : PersonalizedRequest {
        /// <summary>
        /// Gets or sets the ID of the web review
        /// </summary>
        [Required]
        public Guid WebReviewId { get; set; }
        /// <summary>
        /// Gets or sets the ID of the relevant app ID
        /// </summary>
        [Required]
        public Guid AppID { get; set; }
    }

    public class DiscoverCategoriesRequest : PersonalizedRequest {
        [Required]
        public List<int> CategoryIds { get; set; }
    }

    public class DiscoverStreamRequest : PersonalizedRequest {
        /// <summary>
        /// Gets or sets the page index
        /// </summary>
        [Optional]
        public int? PageIndex { get; set; }
        [Optional]
        public int? PageSize { get; set; }
        [Optional]
        public string Order { get; set; }
        [Optional]
        public List<int> Skip { get; set; }
    }

    public class EditListItemRequest : PersonalizedRequest {
        public string AppListId { get; set; }
        /// <summary>
        /// Spelled "AppListitemId" with a lowercase i, unlike AppListItemRequest; any name-based
        /// mapping sees the two as different keys.
        /// </summary>
        public Guid AppListitemId { get; set; }
        public string Comment { get; set; }
        public string Url { get; set; }
    }

    /// <summary>
    /// Carries all the create fields plus the ID of the list being edited.
    /// </summary>
    public class EditListRequest : CreateListRequest {
        public string AppListId { get; set; }
    }

    public class EditUserRequest : PersonalizedRequest {
        [Optional]
        public string DisplayName { get; set; }
        [Optional]
        public DateTime? BirthDate { get; set; }
        [Optional]
        public EnumGender? Gender { get; set; }
        [Optional]
        public string Description { get; set; }
    }

    public class FacebookAttachRequest : PersonalizedRequest {
        [Required]
        public string FacebookToken { get; set; }
    }

    public class FacebookUserSearchRequest : RequestBaseV3 {
        [XmlArray()]
        public List<string> FacebookIds { get; set; }
    }

    public class FeaturedRequest : PersonalizedRequest {
        public string EntityId { get; set; }
    }

    public class FollowedAppListsRequest : PersonalizedRequest {
        /// <summary>
        /// This non-nullable UserId hides the nullable UserId of PersonalizedRequest, so which one
        /// is read depends on the static type used.
        /// </summary>
        public Guid UserId { get; set; }
        public int PageIndex { get; set; }
        public int PageSize { get; set; }
    }

    public class FollowedUsersRequest : PersonalizedRequest {
        /// <summary>
        /// Hides the inherited nullable UserId in the same way as FollowedAppListsRequest.
        /// </summary>
        public Guid UserId { get; set; }
        public int PageIndex { get; set; }
        public int PageSize { get; set; }
    }

    public class GetAppsOnMyPhoneRequest : PersonalizedRequest {
        public List<int> AppStoreIds { get; set; }
    }

    public class GetLikesForAppListItemRequest : AppListItemRequest {
        [JsonProperty, Required]
        public int? PageIndex { get; set; }

        [JsonProperty, Required]
        public int? PageSize { get; set; }

        [Optional]
        public bool Debug { get; set; }
    }

    public class GetSettingsRequest : PersonalizedRequest {
        public GetSettingsRequest() {
            // The list starts empty so a request sent with no keys holds an empty list, not null.
            this.Keys = new List<string>();
        }
        [Required]
        public List<string> Keys { get; set; }
    }

    public class LeaderBoardMoreRequestV3 : PersonalizedRequest {
        [JsonProperty]
        public LeaderBoardCategory Category { get; set; }
        [JsonProperty]
        public Interval Interval { get; set; }
        [JsonProperty]
        public int? PageSize { get; set; }
        [JsonProperty]
        public int? PageIndex { get; set; }
        /// <summary>
        /// Nullable so the version can be left out of the request.
        /// </summary>
        public int? LeaderBoardVersion { get; set; }
    }

    public class LeaderBoardRequestV3 : PersonalizedRequest {
        [JsonProperty]
        public int? PageSize { get; set; }
        public int? LeaderBoardVersion { get; set; }
    }

    public class LeaderBoardTopChartRequestV3 : PersonalizedRequest {
        /// <summary>
        /// Gets or sets the page index to retrieve
        /// </summary>
        public int PageIndex { get; set; }

        /// <summary>
        /// Gets or sets the size of the page to retrieve
        /// </summary>
        public int PageSize { get; set; }

        public int? LeaderBoardVersion { get; set; }

        #region Title: IncludedAppCategories Description: A comma separated list of the app categories to include.
        /// <summary>
        /// A single comma separated string, such as "1,4,7", not a list.
        /// </summary>
        public string IncludedAppCategories { get; set; }
        #endregion

        #region Title: ExcludedAppCategories Description: A comma separated list of the app categories to exclude.
        public string ExcludedAppCategories { get; set; }
        #endregion

        #region Title: IncludedAppSubCategories Description: A comma separated list of the app sub categories to include.
        public string IncludedAppSubCategories { get; set; }
        #endregion

        #region Title: Price Description: If retrieving paid or free apps only.
        public EnumAppPrice? Price { get; set; }
        #endregion
    }

    public class ListCommentsRequest : AppListItemRequest {
        [JsonProperty, Required]
        public int? PageIndex { get; set; }
        [JsonProperty, Required]
        public int? PageSize { get; set; }
    }

    public class ListNotificationsRequest : PersonalizedRequest {
        [Optional]
        public int PageIndex { get; set; }

        [Optional]
        public int PageSize { get; set; }

        /// <summary>
        /// Set to continue from the previous notification page in place of PageIndex.
        /// </summary>
        public string ContinuationToken { get; set; }

        /// <summary>
        /// The defaults are the first page of 10 notifications.
        /// </summary>
        public ListNotificationsRequest() {
            this.PageIndex = 0;
            this.PageSize = 10;
        }
    }

    public class ListRecommendationRequest : PersonalizedRequest {
        [Optional]
        public int? SentRecommendationsPageIndex { get; set; }
        [Optional]
        public int? SentRecommendationsPageSize { get; set; }
        [Optional]
        public int? ReceivedRecommendationsPageIndex { get; set; }
        [Optional]
        public int? ReceivedRecommendationsPageSize { get; set; }
    }

    public class ListRequest : PersonalizedRequest {
        [Required]
        public string AppListId { get; set; }
    }
}
