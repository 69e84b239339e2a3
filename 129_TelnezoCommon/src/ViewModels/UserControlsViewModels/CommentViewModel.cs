/*
 * Wraps one Comment from the API for display. The constructor copies the author's avatar, the
 * comment text, the precomputed relative timestamp and the author id. When the viewer is the
 * author, it replaces the author's name with a localized label. NavigateToProfile later opens the
 * stored author's profile through the navigation service given at construction.
 */
using Telnezo.Api.Model;
using Telnezo.Common.ServicesDefinition.Navigation;
using Telnezo.Common.ServicesDefinition.Resources;
using Telnezo.Common.ViewModels.Base;

namespace Telnezo.Common.ViewModels.UserControlsViewModels
{
    public class CommentViewModel : VMBase
    {
        #region Fields

        private Comment commentModel;
        private string userImage;
        private string userName;
        private string message;
        private string commentDate;
        private string userId;
        private INavigationService navService;

        #endregion

        #region Properties

        public string UserId
        {
            get { return this.userId; }
            set
            {
                this.userId = value;
                RaisePropertyChanged("UserId");
            }
        }

        public string UserImage
        {
            get { return this.userImage; }
            set
            {
                this.userImage = value;
                RaisePropertyChanged("UserImage");
            }
        }

        public string UserName
        {
            get { return this.userName; }
            set
            {
                this.userName = value;
                RaisePropertyChanged("UserName");
            }
        }

        public string Message
        {
            get { return this.message; }
            set
            {
                this.message = value;
                RaisePropertyChanged("Message");
            }
        }

        public string CommentDate
        {
            get { return this.commentDate; }
            set
            {
                this.commentDate = value;
                RaisePropertyChanged("CommentDate");
            }
        }

        #endregion

        #region Constructors
        public CommentViewModel(Comment commentModel, IResourcesService resourcesService, INavigationService navService)
        {
            this.commentModel = commentModel;
            this.navService = navService;

            this.UserImage = this.commentModel.Author.AvatarUrl;
            // Written to the field directly, so no change notification is raised for Message here.
            this.message = this.commentModel.Message;

            // Uses the timestamp text already on the model rather than converting a date here.
            this.CommentDate = this.commentModel.RelativeTimeStamp;
            this.UserId = this.commentModel.AuthodId;

            // When the current user wrote the comment, the shown name is the SelfText resource
            // instead of the display name.
            if (this.commentModel.Author.Observer == UserCardObserver.SELF)
            {
                this.UserName = resourcesService.GetResourceKeyContent("SelfText");
            }
            else
            {
                this.UserName = this.commentModel.Author.DisplayName;
            }
        }
        #endregion
        /// <summary>
        /// Navigates using UserId, which holds the model's AuthodId unless it was later replaced
        /// through the public setter.
        /// </summary>
        public void NavigateToProfile()
        {
            this.navService.NavigateToProfileSummary(this.UserId);

        }
    }
}
