/*
 * Routes the app between its pages by asking the root frame to navigate to relative page URIs.
 * Small values travel in the query string, and video models travel through the transient state
 * service under one shared key. Several methods also send Mixpanel analytics events, and some of
 * these fire only when the request comes from MainHubPage. NavigateToMovieDetailPage, both
 * NavigateToNearby overloads and NavigateToProfileSummary check the current page and the
 * NAVIGATIONBEHAVIOUR field. From these they decide whether to navigate at all and how many
 * back-stack entries to drop afterwards, so chains of detail, contributor and profile pages do not
 * pile up in history.
 */
namespace Telnezo.Services.Navigation
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Navigation;

    using GalaSoft.MvvmLight.Messaging;

    using Microsoft.Phone.Controls;

    using Telnezo.Common.Model;
    using Telnezo.Common.Enums;
    using Telnezo.Common.Interfaces;
    using Telnezo.Common.ServicesDefinition.IsolatedStorage;
    using Telnezo.Common.ServicesDefinition.Login;
    using Telnezo.Common.ServicesDefinition.Navigation;
    using Telnezo.Common.ServicesDefinition.Resources;
    using Telnezo.Common.Controllers;
    using Model;
    using Telnezo.Resources;
    using Services.MixPanel;

    using Telnezo.Pages;

    public class NavigationService : INavigationService
    {
        /// <summary>
        /// Read by the back-stack-aware methods below to pick their switch branch; Standard, and
        /// any value not named in a case, navigates normally and leaves the back stack alone.
        /// </summary>
        private NavigationBehaviour NAVIGATIONBEHAVIOUR;

        #region Services

        private ITransientStateService transientStateService;

        private IIsolatedStorageService storageService;

        private IResourcesService resourcesService;

        private MixPanel.IMixpanelService mixService;

        #endregion

        public NavigationService(ITransientStateService transientStateService,
                                 IIsolatedStorageService storageService,
                                 IResourcesService resourcesService,
                                 IMixpanelService mixService)
        {
            this.transientStateService = transientStateService;
            this.storageService = storageService;
            this.resourcesService = resourcesService;
            this.mixService = mixService;
        }

        #region Public Methods

        #region INavigationService implementation

        /// <summary>
        /// Reflects the root frame's own back stack, which RemoveBackEntry and RemoveHistory
        /// shrink.
        /// </summary>
        public bool CanGoBack
        {
            get { return App.RootFrame.CanGoBack; }
        }

        /// <summary>
        /// The fromViewfinder flag is appended as fromViewfinder=1 in the query string; the
        /// register, recorder, init and Facebook login methods use the same pattern.
        /// </summary>
        public void NavigateToLogin(bool fromViewfinder = false)
        {
            var uriPath = "/Pages/LoginPage.xaml";

            if (fromViewfinder)
            {
                uriPath = "/Pages/LoginPage.xaml?fromViewfinder=1";
            }

            App.RootFrame.Navigate(new Uri(uriPath, UriKind.Relative));
        }

        public void NavigateToRegister(bool fromViewfinder = false)
        {
            var uriPath = "/Pages/RegisterPage.xaml";

            if (fromViewfinder)
            {
                uriPath = "/Pages/RegisterPage.xaml?fromViewfinder=1"; 
            }

            App.RootFrame.Navigate(new Uri(uriPath, UriKind.Relative));
            // The event is sent right after the navigation request, whether or not the call came
            // from the viewfinder.
            this.mixService.SendEvent("Opened Register Page", null);
        }

        public void NavigateToVideos()
        {
            App.RootFrame.Navigate(new Uri("/Pages/UploadsPage.xaml", UriKind.Relative));
        }


        public void NavigateToSettings()
        {
            App.RootFrame.Navigate(new Uri("/Pages/SettingsPage.xaml", UriKind.Relative));

            // MIXPANEL

            var currentPageType = App.RootFrame.Content.GetType();
            // Content is read after Navigate is called, but the frame navigates asynchronously, so
            // it still holds the page that made the request; the event is therefore sent only when
            // Settings is opened from MainHubPage.
            if (currentPageType == typeof(MainHubPage))
            {
                mixService.SendEvent("Tapped Settings in Left Menu", null);
            }
        }

        public void NavigateToAbout()
        {
            App.RootFrame.Navigate(new Uri("/Pages/AboutPage.xaml", UriKind.Relative));
        }

        public void NavigateToRecorder(bool fromViewfinder = false)
        {
            var uriPath = "/Pages/RecordVideoPage.xaml";

            if (fromViewfinder)
            {
                uriPath = "/Pages/RecordVideoPage.xaml?fromViewfinder=1";
            }

            // The camera event is sent on every call, including when FacebookPageViewModel calls
            // this after a successful Facebook login from the viewfinder.
            App.RootFrame.Navigate(new Uri(uriPath, UriKind.Relative));

            // MIXPANEL

            mixService.SendEvent("Tapped Camera Button", null);
        }

        public void NavigateToInitPage(bool fromViewfinder = false)
        {
            var uriPath = "/Pages/InitPage.xaml";

            if (fromViewfinder)
            {
                uriPath = "/Pages/InitPage.xaml?fromViewfinder=1"; 
            }

            App.RootFrame.Navigate(new Uri(uriPath, UriKind.Relative));
        }

        public void NavigateToVideoPlayer(VideoModel videoModel, bool fromLocal = true)
        {
            // The model goes through transient state instead of the query string; the upload
            // detail and step 1 methods write to the same key, so each call replaces whatever
            // model was saved before.
            this.transientStateService.Save<VideoModel>(AppResources.VideoPlayerTransientVideoPathKey, videoModel);
            // The bool is concatenated as text, so fromLocal true yields ...=True and false yields
            // ...=False.
            App.RootFrame.Navigate(new Uri("/Pages/VideoPlayerPage.xaml?" + AppResources.FromLocalKey + "=" + fromLocal, UriKind.Relative));
        }

        public void NavigateToUploadVideoDetailPage(VideoModel videoModel)
        {
            this.transientStateService.Save<VideoModel>(AppResources.VideoPlayerTransientVideoPathKey, videoModel);
            App.RootFrame.Navigate(new Uri("/Pages/UploadMovieDetailPage.xaml", UriKind.Relative));
        }

        public void NavigateToUploadVideoStep1Page(VideoModel videoModel)
        {
            this.transientStateService.Save<VideoModel>(AppResources.VideoPlayerTransientVideoPathKey, videoModel);
            App.RootFrame.Navigate(new Uri("/Pages/UploadMovieStep1Page.xaml", UriKind.Relative));
        }

        public void NavigateToUploadVideoStep2Page()
        {
            App.RootFrame.Navigate(new Uri("/Pages/UploadMovieStep2Page.xaml", UriKind.Relative));
        }

        public void NavigateToNoConnection()
        {
            App.RootFrame.Navigate(new Uri("/Pages/NoConnectionPage.xaml", UriKind.Relative));
        }

        public void NavigateToFacebookLogin(bool fromViewfinder = false)
        {
            var uriPath = "/Pages/FacebookLogin.xaml";

            if (fromViewfinder)
            {
                uriPath = "/Pages/FacebookLogin.xaml?fromViewfinder=1"; 
            }

            // Sent on every call, whether or not the viewfinder flag is set.
            App.RootFrame.Navigate(new Uri(uriPath, UriKind.Relative));

            // MIXPANEL

            mixService.SendEvent("Tapped Facebook Sign/In Up Button", null);
        }

        public void NavigateToMainHubPage()
        {
            // This event is sent on every call, including the one FacebookPageViewModel makes
            // after a successful login, not only after taps in the left menu.
            App.RootFrame.Navigate(new Uri("/Pages/MainHubPage.xaml", UriKind.Relative));

            // MIXPANEL

            mixService.SendEvent("Tapped Home Feed in Left Menu", null);
        }

        public void NavigateToMoviesPage(MoviesCriteria moviesCriteria, string userId = "")
        {
            // The criteria enum is sent as its integer value; for example, a criteria whose value
            // is 2 with userId abc gives MoviesPage.xaml?{key}=2&userId=abc, while a null, empty
            // or blank userId leaves the second parameter off.
            var url = "/Pages/MoviesPage.xaml?" + AppResources.MoviesPageSearchCriteriaKey + "=" + (int)moviesCriteria;
            if (!string.IsNullOrWhiteSpace(userId))
            {
                url = string.Format("{0}&userId={1}", url, userId);
            }

            App.RootFrame.Navigate(new Uri(url, UriKind.Relative));
        }

        public void NavigateToMovieDetailPage(string movieId)
        {
            // Only MovieDetailPage, ContributorsPage and ProfileSummaryPage are told apart; any
            // other current page counts as none of them.
            var currentPage = App.RootFrame.Content;
            var isCurrentPageMovieDetail = currentPage is MovieDetailPage;
            var isCurrentPageContributors = currentPage is ContributorsPage;
            var isCurrentProfileSummary = currentPage is ProfileSummaryPage;

            bool navigateMovieDetail, removeOne, removeTwo;

            // In Custom mode nothing happens when already on one of the three pages. Example with
            // ComeFromMovieDetail on ContributorsPage: the new detail page is requested and two
            // back entries are dropped, while on MovieDetailPage or ProfileSummaryPage one entry
            // is dropped. ComeFromMovieDetailAndContributor skips navigation only from
            // ProfileSummaryPage. ComeFromProfileSummary navigates only from pages other than
            // ContributorsPage and MovieDetailPage, and drops one entry when on
            // ProfileSummaryPage.
            switch (this.NAVIGATIONBEHAVIOUR)
            {
                case NavigationBehaviour.Custom:
                    navigateMovieDetail = !isCurrentPageMovieDetail && !isCurrentPageContributors && !isCurrentProfileSummary;
                    removeOne = false;
                    removeTwo = false;
                    break;
                case NavigationBehaviour.ComeFromMovieDetail:
                    navigateMovieDetail = true;
                    removeOne = isCurrentPageMovieDetail || isCurrentProfileSummary;
                    removeTwo = isCurrentPageContributors;
                    break;
                case NavigationBehaviour.ComeFromMovieDetailAndContributor:
                    navigateMovieDetail = !isCurrentProfileSummary;
                    removeOne = isCurrentPageMovieDetail;
                    removeTwo = isCurrentPageContributors;
                    break;
                case NavigationBehaviour.ComeFromProfileSummary:
                    navigateMovieDetail = !isCurrentPageContributors && !isCurrentPageMovieDetail;
                    removeOne = isCurrentProfileSummary;
                    removeTwo = false;
                    break;
                case NavigationBehaviour.Standard:
                default:
                    navigateMovieDetail = true;
                    removeOne = false;
                    removeTwo = false;
                    break;
            }

            if (navigateMovieDetail)
                App.RootFrame.Navigate(new Uri("/Pages/MovieDetailPage.xaml?" + AppResources.MovieIDKey + "=" + movieId, UriKind.Relative));

            // In every branch a removal happens only together with a navigation request; removeOne
            // is checked first, so at most two entries are removed.
            if(removeOne)
            { 
                RemoveBackEntry();
            }
            else if (removeTwo)
            {
                RemoveBackEntry();
                RemoveBackEntry();
            }
        }

        public void RemoveHistory()
        {
            try
            {
                // Removes entries one at a time until the back stack is empty; an empty stack
                // skips the loop, and any exception ends the method quietly, leaving the remaining
                // entries in place.
                while (App.RootFrame.BackStack.Any())
                {
                    App.RootFrame.RemoveBackEntry();
                }
            }
            catch (Exception)
            {
                return;
            }
        }

        public void NavigateBack()
        {
            App.RootFrame.GoBack();
        }

        public void RemoveBackEntry()
        {
            // Callers pair this with Navigate to drop pages from history; FacebookPageViewModel
            // calls it twice after a successful login.
            App.RootFrame.RemoveBackEntry();
        }

        public void NavigateToResetPassword()
        {
            App.RootFrame.Navigate(new Uri("/Pages/ResetPasswordPage.xaml", UriKind.Relative));
        }
        
        public void NavigateToTermsOfUse(string username, string password, string email)
        {
            // The credentials are URL-encoded in the query string, so characters such as & or =
            // reach the next page intact.
            var uriPath = "/Pages/TermsOfUsePage.xaml?Key_RegisterUsername={0}&Key_RegisterPassword={1}&Key_RegisterEmail={2}";
            // A null argument becomes an empty value instead of reaching Uri.EscapeDataString,
            // which rejects null.
            uriPath = string.Format(uriPath, Uri.EscapeDataString(username ?? string.Empty), Uri.EscapeDataString(password ?? string.Empty), Uri.EscapeDataString(email ?? string.Empty));

            App.RootFrame.Navigate(new Uri(uriPath, UriKind.Relative));
        }

        public void NavigateToNearby()
        {
            var currentPage = App.RootFrame.Content;
            var isCurrentPageMovieDetail = currentPage is MovieDetailPage;

            bool navigateMovieDetail, removeBack
;
            // Same decision pattern as NavigateToMovieDetailPage, but only MovieDetailPage is told
            // apart. Custom and ComeFromMovieDetailAndContributor do nothing when already on a
            // movie detail page. ComeFromMovieDetail and ComeFromProfileSummary always navigate,
            // then drop one back entry if the current page is MovieDetailPage.
            switch (this.NAVIGATIONBEHAVIOUR)
            {
                case NavigationBehaviour.Custom: navigateMovieDetail = !isCurrentPageMovieDetail;
                    removeBack = false;
                    break;
                case NavigationBehaviour.ComeFromMovieDetail: navigateMovieDetail = true;
                    removeBack = isCurrentPageMovieDetail; ;
                    break;
                case NavigationBehaviour.ComeFromMovieDetailAndContributor: navigateMovieDetail = !isCurrentPageMovieDetail;
                    removeBack = false;
                    break;
                case NavigationBehaviour.ComeFromProfileSummary: navigateMovieDetail = true;
                    removeBack = isCurrentPageMovieDetail;;
                    break;
                case NavigationBehaviour.Standard:
                default: navigateMovieDetail = true;
                    removeBack = false;
                    break;
            }


            if (navigateMovieDetail)
                App.RootFrame.Navigate(new Uri("/Pages/NearbyPage.xaml", UriKind.Relative));

            // removeBack is set only in branches that also navigate, so an entry is never dropped
            // without a new page being requested.
            if (removeBack)
                RemoveBackEntry();
        }

        public void NavigateToNearby(double latitude, double longitude)
        {
            var currentPage = App.RootFrame.Content;
            var isCurrentPageMovieDetail = currentPage is MovieDetailPage;

            bool navigateMovieDetail, removeBack
;
            // These branches match the parameterless overload exactly; a change to one switch has
            // to be copied to the other to keep both entry points consistent.
            switch (this.NAVIGATIONBEHAVIOUR)
            {
                case NavigationBehaviour.Custom: navigateMovieDetail = !isCurrentPageMovieDetail;
                    removeBack = false;
                    break;
                case NavigationBehaviour.ComeFromMovieDetail: navigateMovieDetail = true;
                    removeBack = isCurrentPageMovieDetail; ;
                    break;
                case NavigationBehaviour.ComeFromMovieDetailAndContributor: navigateMovieDetail = !isCurrentPageMovieDetail;
                    removeBack = false;
                    break;
                case NavigationBehaviour.ComeFromProfileSummary: navigateMovieDetail = true;
                    removeBack = isCurrentPageMovieDetail; ;
                    break;
                case NavigationBehaviour.Standard:
                default: navigateMovieDetail = true;
                    removeBack = false;
                    break;
            }


            if (navigateMovieDetail)
            {
                // The doubles are formatted with the current culture, so on a device whose decimal
                // separator is a comma, 1.5 appears as 1,5 in the query string.
                string uriPath = string.Format("/Pages/NearbyPage.xaml?latitude={0}&longitude={1}",
                    latitude, longitude);

                App.RootFrame.Navigate(new Uri(uriPath, UriKind.Relative));
            }

            if (removeBack)
                RemoveBackEntry();
        }

        public void NavigateToActivity()
        {
            App.RootFrame.Navigate(new Uri("/Pages/NotificationsPage.xaml", UriKind.Relative));
        }

        public void NavigateToProfileSummary(string profileId)
        {

            var currentPage = App.RootFrame.Content;
            var isCurrentPageMovieDetail = currentPage is MovieDetailPage;
            var isCurrentPageContributors = currentPage is ContributorsPage;
            var isCurrentProfileSummary = currentPage is ProfileSummaryPage;

            bool navigateMovieDetail, removeOne, removeTwo;

            // Unlike the movie detail switch, ComeFromProfileSummary here skips navigation when
            // already on ProfileSummaryPage, and drops one entry from MovieDetailPage or two from
            // ContributorsPage. ComeFromMovieDetailAndContributor navigates only from pages other
            // than MovieDetailPage and ContributorsPage, and drops one entry when on
            // ProfileSummaryPage. Custom and ComeFromMovieDetail behave as in
            // NavigateToMovieDetailPage.
            switch (this.NAVIGATIONBEHAVIOUR)
            {
                case NavigationBehaviour.Custom:
                    navigateMovieDetail = !isCurrentPageMovieDetail && !isCurrentPageContributors && !isCurrentProfileSummary;
                    removeOne = false;
                    removeTwo = false;
                    break;
                case NavigationBehaviour.ComeFromMovieDetail:
                    navigateMovieDetail = true;
                    removeOne = isCurrentPageMovieDetail || isCurrentProfileSummary;
                    removeTwo = isCurrentPageContributors;
                    break;
                case NavigationBehaviour.ComeFromMovieDetailAndContributor:
                    navigateMovieDetail = !isCurrentPageMovieDetail && !isCurrentPageContributors;
                    removeOne = isCurrentProfileSummary;
                    removeTwo = false;
                    break;
                case NavigationBehaviour.ComeFromProfileSummary:
                    navigateMovieDetail = !isCurrentProfileSummary;
                    removeOne = isCurrentPageMovieDetail;
                    removeTwo = isCurrentPageContributors;
                    break;
                case NavigationBehaviour.Standard:
                default:
                    navigateMovieDetail = true;
                    removeOne = false;
                    removeTwo = false;
                    break;
            }

            if (navigateMovieDetail)
            {
                // The left-menu event fires only when navigation actually happens and the
                // requested profile id equals the signed-in user's card id.
                App.RootFrame.Navigate(new Uri("/Pages/ProfileSummaryPage.xaml?" + AppResources.ProfileIdKey + "=" + profileId, UriKind.Relative));

                // MIXPANEL

                if (profileId == TelnezoClientFactory.CurrentUserCard.Id)
                {
                    mixService.SendEvent("Tapped Profile in Left Menu", null);
                }

            }

            if (removeOne)
            {
                RemoveBackEntry();
            }
            else if (removeTwo)
            {
                RemoveBackEntry();
                RemoveBackEntry();
            }
        }

        public void NavigateToMovieDetailAddComment(string movieID)
        {
            App.RootFrame.Navigate(new Uri("/Pages/MovieDetailAddCommentPage.xaml?" + AppResources.MovieIDKey + "=" + movieID, UriKind.Relative));
        }
        
        public void NavigateToRemixPage(string movieID)
        {
            // The movie id goes both into the query string and, as the Movie Id property, into the
            // analytics event.
            App.RootFrame.Navigate(new Uri("/Pages/RemixerPage.xaml?" + AppResources.MovieIDKey + "=" + movieID, UriKind.Relative));

            // MIXPANEL

            var parameters = new Dictionary<string, object>()
            {
                { "Movie Id", movieID }
            };

            mixService.SendEvent("Opened Movie Editor", parameters);
        }



        public void NavigateToAddFriendsPage()
        {
            App.RootFrame.Navigate(new Uri("/Pages/AddFriendsOptionsPage.xaml", UriKind.Relative));

            // MIXPANEL

            var currentPageType = App.RootFrame.Content.GetType();
            // As in NavigateToSettings, the event fires only when the request comes from
            // MainHubPage.
            if (currentPageType == typeof(MainHubPage))
            {
                mixService.SendEvent("Tapped Add Friends in Left Menu", null);
            }
        }

        public async Task NavigateToPhoneLocationSettings()
        {
            // Hands the ms-settings-location: URI to the system launcher to open the phone's
            // location settings; the returned task finishes when the launcher answers, and callers
            // learn nothing about whether the settings opened.
            bool result = await Windows.System.Launcher.LaunchUriAsync(new Uri(@"ms-settings-location:"));
        }

        public void NavigateToContributors()
        {
            App.RootFrame.Navigate(new Uri("/Pages/ContributorsPage.xaml", UriKind.Relative));
        }

        public void NavigateToSearch()
        {
            App.RootFrame.Navigate(new Uri("/Pages/SearchPage.xaml", UriKind.Relative));
        }

        public void NavigateToCreateOptions()
        {
            App.RootFrame.Navigate(new Uri("/Pages/CreateOptionPage.xaml", UriKind.Relative));
        }

        public void NavigateToCameraRoll()
        {
            App.RootFrame.Navigate(new Uri("/Pages/CameraRollSelection.xaml", UriKind.Relative));
        }

        public void NavigateToAddFriendsContactsPage(int addFriendOption)
        {
            // The option is sent as its integer text, for example 1 gives ...?{key}=1.
            App.RootFrame.Navigate(new Uri("/Pages/AddFriendsContactsPage.xaml?" + AppResources.AddFriendOptionKey + "=" + addFriendOption, UriKind.Relative));
        }

        public void NavigateToAddFriendsInvitePage()
        {
            App.RootFrame.Navigate(new Uri("/Pages/AddFriendsInvitePage.xaml", UriKind.Relative));
        }

        public void NavigateToTwitter()
        {
            App.RootFrame.Navigate(new Uri("/Pages/TwitterPage.xaml", UriKind.Relative));

        }

        public void NavigateToTips()
        {
            App.RootFrame.Navigate(new Uri("/Pages/TipsPage.xaml", UriKind.Relative));
        }

        #endregion

        #endregion
    }
}
