/*
 * Turns one Activity record from the API into the display strings for a feed item, plus a command
 * that opens the related page. The constructor parses the record's ActivityType text into
 * ActivityTypes. A single switch then picks an icon path, a fixed description string, the actor's
 * name and avatar, and a message built from a localized template fetched through the resources
 * service. SelectionCommand runs SelectionCommandExecute, which switches on the same parsed
 * ActivityType and sends the navigation service to either a movie detail page or a user's profile
 * summary. The record and both services are kept from construction and read again when the item is
 * selected.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Input;
using Telnezo.Api;
using Telnezo.Api.Model;
using Telnezo.Common.Converters;
using Telnezo.Common.ServicesDefinition.Navigation;
using Telnezo.Common.ServicesDefinition.Resources;
using Telnezo.Common.ViewModels.Base;

namespace Telnezo.Common.ViewModels.UserControlsViewModels
{
    /// <summary>
    /// Per-item bindable view model. Every property setter raises a change notification under the
    /// property's own name, even when the new value equals the old one.
    /// </summary>
    public class ActivityViewModel : VMBase
    {
        #region Fields
        /// <summary>
        /// Created once in the constructor and exposed read-only through SelectionCommand.
        /// </summary>
        private DelegateCommand selectionCommand;
        private INavigationService navService;
        private IResourcesService resourcesService;
        /// <summary>
        /// Source record kept so SelectionCommandExecute can read its Details again when the item
        /// is selected.
        /// </summary>
        private Activity activityModel;
        private string userImage;
        private string userName;
        private string message;
        private string activityDate;
        private string activityImage; 
        /// <summary>
        /// Set from the parsed record text in the constructor. If parsing throws, the setter is
        /// never reached and the field keeps the enum's default value, which
        /// SelectionCommandExecute then switches on.
        /// </summary>
        private ActivityTypes activityType;
        /// <summary>
        /// Holds the enum member's name as a fixed, unlocalized string. It stays null for the
        /// default case and when parsing fails.
        /// </summary>
        private string activityDescription;
        #endregion

        #region Properties

        public string UserImage
        {
            get { return userImage; }
            set
            {
                userImage = value;
                RaisePropertyChanged("UserImage");
            }
        }

        public string UserName
        {
            get { return userName; }
            set
            {
                userName = value;
                RaisePropertyChanged("UserName");
            }
        }

        public string Message
        {
            get { return message; }
            set
            {
                message = value;
                RaisePropertyChanged("Message");
            }
        }

        public string ActivityDate
        {
            get { return activityDate; }
            set
            {
                activityDate = value;
                RaisePropertyChanged("ActivityDate");
            }
        }

        public ActivityTypes ActivityType
        {
            get { return activityType; }
            set
            {
                activityType = value;
                RaisePropertyChanged("ActivityType");
            }
        }

        public string ActivityDescription
        {
            get { return activityDescription; }
            set
            {
                activityDescription = value;
                RaisePropertyChanged("ActivityDescription");
            }
        }

        public string ActivityImage
        {
            get { return activityImage; }
            set
            {
                activityImage = value;
                RaisePropertyChanged("ActivityImage");
            }
        }

        public ICommand SelectionCommand
        {
            get
            {
                return this.selectionCommand;
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Fills all display properties from the record in one pass. Everything except the date
        /// conversion runs inside a try, so a parse failure or a null nested object falls back to
        /// the follower icon. Any properties already set before the throw keep their values.
        /// </summary>
        public ActivityViewModel(Activity activityModel, INavigationService navService, IResourcesService resourcesService)
        {
            this.navService = navService;
            this.resourcesService = resourcesService;

            this.selectionCommand = new DelegateCommand(this.SelectionCommandExecute);

            this.activityModel = activityModel;

            // Assigned on every path through both the try and the catch, so it is always set
            // before being copied to ActivityImage.
            string activityImageUri;

            try
            {
                // This Enum.Parse overload is case-sensitive and accepts a member name or a
                // numeric string. A null or unknown name throws and lands in the catch. A number
                // outside the defined members parses successfully and reaches the default case.
                ActivityType = (ActivityTypes)Enum.Parse(typeof(ActivityTypes), this.activityModel.ActivityType);

                switch (ActivityType)
                {
                    case ActivityTypes.COMMENT:

                        activityImageUri = "/Assets/Icons/notification_comment.png";
                        this.ActivityDescription = "COMMENT";

                        // When Details or the comment is missing, only the icon and description
                        // are set, and the name, avatar and message stay null. Every case below
                        // follows the same pattern.
                        if (this.activityModel.Details != null && this.activityModel.Details.ActivityComment != null)
                        {
                            this.UserName = this.activityModel.Details.ActivityComment.Author.DisplayName;
                            this.UserImage = this.activityModel.Details.ActivityComment.Author.AvatarUrl;
                            // A blank or whitespace-only comment text is replaced by the localized
                            // template, with the author's name filled in as {0}.
                            this.Message = string.IsNullOrWhiteSpace(this.activityModel.Details.ActivityComment.Message) 
                                ? string.Format(this.resourcesService.GetResourceKeyContent("ActivityUserAddsComment"), this.UserName) 
                                : this.activityModel.Details.ActivityComment.Message;
                        }

                        break;

                    case ActivityTypes.FAILEDSOURCE:

                        this.ActivityDescription = "FAILEDSOURCE";
                        activityImageUri = "/Assets/Icons/img-tagmovie.png";
                        if (this.activityModel.Details != null && this.activityModel.Details.FailedSource != null
                            && this.activityModel.Details.FailedSource.User != null)
                        {
                            this.UserName = this.activityModel.Details.FailedSource.User.DisplayName;
                            this.UserImage = this.activityModel.Details.FailedSource.User.AvatarUrl;
                            // This template receives only the user's name.
                            this.Message = string.Format(this.resourcesService.GetResourceKeyContent("ActivityUserFailedSource"), this.UserName);
                        }

                        break;

                    case ActivityTypes.FOLLOWED:

                        this.ActivityDescription = "FOLLOWED";
                        activityImageUri = "/Assets/Icons/notification_follower.png";

                        // Both the follower and the followee list must exist before any of the
                        // three texts are set.
                        if (this.activityModel.Details != null && this.activityModel.Details.Followed != null
                            && this.activityModel.Details.Followed.Follower != null && this.activityModel.Details.Followed.Followees != null)
                        {
                            this.UserName = this.activityModel.Details.Followed.Follower.DisplayName;
                            this.UserImage = this.activityModel.Details.Followed.Follower.AvatarUrl;

                            string followString = string.Format(this.resourcesService.GetResourceKeyContent("ActivityUserFollowsUsers"), this.UserName);
                            // Starts with a single space so the names follow the formatted
                            // template. With followees A, B and C the counter goes 3, 2, 1, 0 and
                            // the suffix becomes " A, B, C", with no separator after the last
                            // name. An empty list leaves just the space.
                            StringBuilder followsTo = new StringBuilder(" ");
                            // Counts down so the last followee can be told apart, since foreach
                            // gives no index.
                            int i = this.activityModel.Details.Followed.Followees.Count;
                            foreach (var userCard in this.activityModel.Details.Followed.Followees)
                            {
                                i--;
                                followsTo.Append(userCard.DisplayName);
                                if (i > 0)
                                {
                                    followsTo.Append(", ");
                                }
                            }

                            // The + operator calls ToString on the builder and appends the names
                            // after the template text.
                            this.Message = followString + followsTo;
                        }

                        break;

                    case ActivityTypes.LIKEDMOVIE:

                        ActivityDescription = "LIKEDMOVIE";
                        activityImageUri = "/Assets/Icons/notification_like.png";
                        if (this.activityModel.Details != null && this.activityModel.Details.LikedMovie != null
                             && this.activityModel.Details.LikedMovie.User != null && this.activityModel.Details.LikedMovie.Director != null)
                        {
                            this.UserName = this.activityModel.Details.LikedMovie.User.DisplayName;
                            this.UserImage = this.activityModel.Details.LikedMovie.User.AvatarUrl;
                            // {0} is the acting user and {1} is the Director's display name. The
                            // Director must also be present, or none of the three texts is set.
                            this.Message = string.Format(this.resourcesService.GetResourceKeyContent("ActivityUserLikesMovie"), this.UserName, this.activityModel.Details.LikedMovie.Director.DisplayName);
                        }

                        break;

                    case ActivityTypes.MOVIE:
                        ActivityDescription = "MOVIE";
                        
                        activityImageUri = "/Assets/Icons/img-tagmovie.png";
                        if (this.activityModel.Details != null && this.activityModel.Details.ActivityMovie != null
                            && this.activityModel.Details.ActivityMovie.User != null)
                        {
                            this.UserName = this.activityModel.Details.ActivityMovie.User.DisplayName;
                            this.UserImage = this.activityModel.Details.ActivityMovie.User.AvatarUrl;
                            // {1} is LocationName, which is not checked here; string.Format
                            // renders a null argument as an empty string.
                            this.Message = string.Format(this.resourcesService.GetResourceKeyContent("ActivityUserMovie"), this.UserName, this.activityModel.Details.ActivityMovie.LocationName);
                        }

                        break;

                    case ActivityTypes.UPLOAD:
                        ActivityDescription = "UPLOAD";
                        activityImageUri = "/Assets/Icons/img-tagmovie.png";
                        if (this.activityModel.Details != null && this.activityModel.Details.Upload != null && this.activityModel.Details.Upload.Uploader != null)
                        {
                            this.UserName = this.activityModel.Details.Upload.Uploader.DisplayName;
                            this.UserImage = this.activityModel.Details.Upload.Uploader.AvatarUrl;
                            // Same shape as the MOVIE case: the uploader's name as {0} and the
                            // upload's LocationName as {1}.
                            this.Message = string.Format(this.resourcesService.GetResourceKeyContent("ActivityUserUploadsMovie"), this.UserName, this.activityModel.Details.Upload.LocationName);
                        }

                        break;

                    case ActivityTypes.NEWFOLLOWER:
                        ActivityDescription = "NEWFOLLOWER";
                        activityImageUri = "/Assets/Icons/notification_like.png";
                        if (this.activityModel.Details != null && this.activityModel.Details.NewFollower != null && this.activityModel.Details.NewFollower.Follower != null)
                        {
                            this.UserName = this.activityModel.Details.NewFollower.Follower.DisplayName;
                            this.UserImage = this.activityModel.Details.NewFollower.Follower.AvatarUrl;
                            // This case and the three after it use a fixed localized text with no
                            // values formatted in, so the actor's name appears only through
                            // UserName.
                            this.Message = this.resourcesService.GetResourceKeyContent("ActivityNewFollowerText");
                        }

                        break;

                    case ActivityTypes.WASCOMMENTEDON:
                        ActivityDescription = "WASCOMMENTEDON";
                        activityImageUri = "/Assets/Icons/notification_comment.png";
                        if (this.activityModel.Details != null && this.activityModel.Details.WasCommentedOn != null && this.activityModel.Details.WasCommentedOn.Author != null)
                        {
                            this.UserName = this.activityModel.Details.WasCommentedOn.Author.DisplayName;
                            this.UserImage = this.activityModel.Details.WasCommentedOn.Author.AvatarUrl;
                            this.Message = this.resourcesService.GetResourceKeyContent("ActivityWasCommentedOnText");
                        }

                        break;

                    case ActivityTypes.SHARED:
                        ActivityDescription = "SHARED";
                        activityImageUri = "/Assets/Icons/img-tagmovie.png";
                        if (this.activityModel.Details != null && this.activityModel.Details.Shared != null && this.activityModel.Details.Shared.User != null)
                        {
                            this.UserName = this.activityModel.Details.Shared.User.DisplayName;
                            this.UserImage = this.activityModel.Details.Shared.User.AvatarUrl;
                            this.Message = this.resourcesService.GetResourceKeyContent("ActivitySharedText");
                        }

                        break;

                    case ActivityTypes.WASSHARED:
                        ActivityDescription = "WASSHARED";
                        activityImageUri = "/Assets/Icons/img-tagmovie.png";
                        if (this.activityModel.Details != null && this.activityModel.Details.WasShared != null && this.activityModel.Details.WasShared.User != null)
                        {
                            this.UserName = this.activityModel.Details.WasShared.User.DisplayName;
                            this.UserImage = this.activityModel.Details.WasShared.User.AvatarUrl;

                            // Only PUBLIC gets the public text; PRIVATE and any other privacy
                            // value share the private text.
                            switch (this.activityModel.Details.WasShared.Privacy)
                            {
                                case PrivacyLevel.PUBLIC:
                                    this.Message = this.resourcesService.GetResourceKeyContent("ActivityWasSharedPublicText");
                                    break;
                                case PrivacyLevel.PRIVATE:
                                default:
                                    this.Message = this.resourcesService.GetResourceKeyContent("ActivityWasSharedPrivateText");
                                    break;
                            }
                        }

                        break;

                    case ActivityTypes.MOVIEWASLIKED:
                        ActivityDescription = "MOVIEWASLIKED";
                        activityImageUri = "/Assets/Icons/notification_like.png";
                        if (this.activityModel.Details != null && this.activityModel.Details.MovieWasLiked != null && this.activityModel.Details.MovieWasLiked.User != null)
                        {
                            this.UserName = this.activityModel.Details.MovieWasLiked.User.DisplayName;
                            this.UserImage = this.activityModel.Details.MovieWasLiked.User.AvatarUrl;
                            this.Message = this.resourcesService.GetResourceKeyContent("ActivityMovieWasLikedText");
                        }

                        break;

                    // Types without a case here get the follower icon and no description, name or
                    // message.
                    default:
                        activityImageUri = "/Assets/Icons/notification_follower.png";
                        break;
                }
            }
            catch (Exception)
            {
                // Reached by any exception from parsing or from building a case's strings.
                // Properties set before the throw are not reset.
                activityImageUri = "/Assets/Icons/notification_follower.png";
            }

            // Set once after the try, whichever branch chose the path.
            this.ActivityImage = activityImageUri;

            // Runs outside the try, so an exception from the converter, or a null activityModel,
            // reaches the caller.
            this.ActivityDate = DateTimeToRelativeTimeConverter.ConvertToRelativeTime(this.activityModel.Timestamp, this.resourcesService);
        }

        #endregion

        #region Command Delegates

        /// <summary>
        /// Does nothing unless the record, its Details and the navigation service are all present.
        /// COMMENT, WASCOMMENTEDON, SHARED, WASSHARED and MOVIEWASLIKED open the movie detail page.
        /// FOLLOWED, LIKEDMOVIE, MOVIE, UPLOAD and NEWFOLLOWER open the actor's profile summary.
        /// FAILEDSOURCE and any other value are ignored.
        /// </summary>
        private void SelectionCommandExecute()
        {
            if (this.activityModel != null && this.activityModel.Details != null && this.navService != null)
            {
                switch (this.ActivityType)
                {
                    case ActivityTypes.COMMENT:
                        if (this.activityModel.Details.ActivityComment != null)
                        {
                            // The comment's CutId is passed as the key of the movie page.
                            this.navService.NavigateToMovieDetailPage(this.activityModel.Details.ActivityComment.CutId);
                        }
                        break;

                    case ActivityTypes.FOLLOWED:
                        if (this.activityModel.Details.Followed != null && this.activityModel.Details.Followed.Follower != null)
                        {
                            this.navService.NavigateToProfileSummary(this.activityModel.Details.Followed.Follower.Id);
                        }

                        break;

                    case ActivityTypes.LIKEDMOVIE:
                        if (this.activityModel.Details.LikedMovie != null && this.activityModel.Details.LikedMovie.User != null)
                        {
                            this.navService.NavigateToProfileSummary(this.activityModel.Details.LikedMovie.User.Id);
                        }

                        break;

                    case ActivityTypes.MOVIE:
                        if (this.activityModel.Details.ActivityMovie != null && this.activityModel.Details.ActivityMovie.User != null)
                        {
                            this.navService.NavigateToProfileSummary(this.activityModel.Details.ActivityMovie.User.Id);
                        }

                        break;

                    case ActivityTypes.UPLOAD:
                        if (this.activityModel.Details.Upload != null && this.activityModel.Details.Upload.Uploader != null)
                        {
                            this.navService.NavigateToProfileSummary(this.activityModel.Details.Upload.Uploader.Id);
                        }

                        break;

                    case ActivityTypes.WASCOMMENTEDON:
                        if (this.activityModel.Details.WasCommentedOn != null)
                        {
                            this.navService.NavigateToMovieDetailPage(this.activityModel.Details.WasCommentedOn.CutId);
                        }

                        break;

                    case ActivityTypes.NEWFOLLOWER:
                        if (this.activityModel.Details.NewFollower != null && this.activityModel.Details.NewFollower.Follower != null)
                        {
                            this.navService.NavigateToProfileSummary(this.activityModel.Details.NewFollower.Follower.Id);
                        }

                        break;

                    case ActivityTypes.SHARED:
                        if (this.activityModel.Details.Shared != null)
                        {
                            this.navService.NavigateToMovieDetailPage(this.activityModel.Details.Shared.CutId);
                        }

                        break;

                    case ActivityTypes.WASSHARED:
                        if (this.activityModel.Details.WasShared != null)
                        {
                            this.navService.NavigateToMovieDetailPage(this.activityModel.Details.WasShared.CutId);
                        }

                        break;

                    case ActivityTypes.MOVIEWASLIKED:
                        if (this.activityModel.Details.MovieWasLiked != null)
                        {
                            // Unlike the other movie cases, this one passes the MovieWasLiked
                            // object's own Id rather than a CutId.
                            this.navService.NavigateToMovieDetailPage(this.activityModel.Details.MovieWasLiked.Id);
                        }

                        break;                
                }
            }            
        }
        #endregion

        /// <summary>
        /// Shared by UriRandomSeed, which clears it at the start of each call so earlier output
        /// does not carry over.
        /// </summary>
        private readonly StringBuilder sb = new StringBuilder();

        /// <summary>
        /// Returns a query-string suffix of the form ?randomseed= followed by a newly generated
        /// GUID, so each call yields a different value.
        /// </summary>
        private string UriRandomSeed()
        {
            sb.Clear();
            sb.AppendFormat("?randomseed={0}", Guid.NewGuid());
            return sb.ToString();
        }
    }
}
