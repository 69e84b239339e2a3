/*
 * Contract that moves between the app's pages. Most targets take the values the page needs, such
 * as a movie ID, a profile ID, a video model, search criteria or registration details. Several
 * targets take an optional fromViewfinder flag so the next page can learn that the flow began at
 * the viewfinder. Back-stack members let callers drop entries after navigating, and CanGoBack
 * tells whether a back step is possible.
 */
using System.Threading.Tasks;
using Telnezo.Common.Enums;
using Telnezo.Common.Model;

namespace Telnezo.Common.ServicesDefinition.Navigation
{
    public interface INavigationService
    {
        bool CanGoBack { get; }

        /// <summary>
        /// The login page view model forwards its own fromViewfinder state to NavigateToRecorder
        /// through the matching parameter.
        /// </summary>
        void NavigateToLogin(bool fromViewfinder = false);

        void NavigateToRegister(bool fromViewfinder = false);

        void NavigateToVideos();

        void NavigateToSettings();

        void NavigateToAbout();

        void NavigateToNearby();

        void NavigateToNearby(double latitude, double longitude);

        void NavigateToActivity();

        void NavigateToRecorder(bool fromViewfinder = false);

        void NavigateToInitPage(bool fromViewfinder = false);

        void NavigateToNoConnection();

        void NavigateToFacebookLogin(bool fromViewfinder = false);

        void NavigateToMainHubPage();

        void NavigateToAddFriendsPage();

        void NavigateToMovieDetailPage(string movieID);

        /// <summary>
        /// VMRegisterPage calls this only after its field, password-match and email checks pass.
        /// </summary>
        void NavigateToTermsOfUse(string username, string password, string email);

        /// <summary>
        /// userId defaults to an empty string, so criteria that need no user can omit it.
        /// </summary>
        void NavigateToMoviesPage(MoviesCriteria criteria, string userId = "");

        void NavigateToMovieDetailAddComment(string movieID);

        void NavigateToRemixPage(string movieID);

        void NavigateBack();

        void RemoveHistory();

        void NavigateToResetPassword();

        void NavigateToProfileSummary(string profileId);

        void NavigateToVideoPlayer(VideoModel videoModel, bool fromLocal = true);

        void NavigateToUploadVideoDetailPage(VideoModel videoModel);

        void NavigateToUploadVideoStep1Page(VideoModel videoModel);

        void NavigateToUploadVideoStep2Page();

        /// <summary>
        /// VMLoginPage calls this twice in a row after a successful login, which drops two entries
        /// from the back stack.
        /// </summary>
        void RemoveBackEntry();

        Task NavigateToPhoneLocationSettings();

        void NavigateToContributors();

        void NavigateToSearch();

        void NavigateToCreateOptions();

        void NavigateToCameraRoll();

        void NavigateToAddFriendsContactsPage(int addFriendOption);

        void NavigateToAddFriendsInvitePage();

        void NavigateToTwitter();

        void NavigateToTips();
    }
}
