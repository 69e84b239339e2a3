namespace Valraria.InfraStructure.Utilities
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq;
    using System.Reactive.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Navigation;
    using Microsoft.Phone.Controls;
    using Valraria.Extensions;

    /// <summary>
    /// This class contains helpers for various Views on the phone.
    /// </summary>
    public static class ViewHandler
    {
        #region Consts

        private const string view = "/View/";
        private const string video = "Video/";
        private const string share = "Share/";
        private const string license = "License/";
        private const string upload = "Upload/";
        private const string valrariaPlus = "ValrariaPlus/";
        private const string comments = "Comments/";
        private const string login = "Login/";
        private const string search = "Search/";
        private const string channel = "Channel/";
        private const string category = "Category/";
        private const string account = "Account/";
        private const string about = "About/";
        private const string collection = "Collection/";
        private const string album = "Album/";
        private const string group = "Group/";
        private const string statistics = "Statistics/";
        private const string credits = "Credits/";

        #endregion
        #region Views

        /// <summary>
        /// Paths are relative to the app root and are used with UriKind.Relative. They must match
        /// the XAML file locations, and IsCurrentView compares the current URI against these exact
        /// strings.
        /// </summary>
        private const string mainView = "/MainPage.xaml";
        private const string videoDetailsView = "/View/Video/VideoDetailsView.xaml";
        private const string shareView = "/View/Share/ShareVideoView.xaml";
        private const string likesView = "/View/Video/LikesView.xaml";
        private const string creditsView = "/View/Video/CreditsView.xaml";
        private const string videoPlayerView = "/View/Video/VideoPlayerView.xaml";
        private const string licenseView = "/View/License/LicenseView.xaml";
        private const string uploadView = "/View/Upload/UploadPage.xaml";
        private const string valrariaPlusView = "/View/ValrariaPlus/ValrariaPlusView.xaml";
        private const string myVideosView = "/View/Video/MyVideosView.xaml";
        private const string loginView = "/View/Login/LoginView.xaml";
        private const string searchView = "/View/Search/SearchView.xaml";
        private const string channelsView = "/View/Channel/ChannelsView.xaml";
        private const string channelDetailsView = "/View/Channel/ChannelDetailsView.xaml";
        private const string categoriesView = "/View/Category/CategoryDetailsView.xaml";
        private const string accountView = "/View/Account/AccountView.xaml";
        private const string aboutView = "/View/About/AboutView.xaml";
        private const string collectionsView = "/View/Collection/CollectionsView.xaml";
        private const string albumView = "/View/Album/AlbumView.xaml";
        private const string groupView = "/View/Group/GroupView.xaml";
        private const string addVideoView = "/View/Video/AddVideoView.xaml";
        private const string newUploadView = "/View/Upload/NewUploadPage.xaml";
        private const string captureView = "/View/Upload/CapturePage.xaml";
        private const string privacySettingsView = "/View/Upload/PrivacySettingsPage.xaml";
        private const string choosePeopleView = "/View/Upload/ChoosePeoplePage.xaml";
        private const string choosePasswordView = "/View/Upload/ChoosePasswordPage.xaml";
        private const string statisticsView = "/View/Statistics/StatisticsView.xaml";
        private const string commentsView = "/View/Comments/CommentsPage.xaml";
        private const string addCreditsView = "/View/Credits/AddCreditsView.xaml";

        

        #endregion

        #region Enums

        /// <summary>
        /// This is for help identifying a view.  Currently only used to navigate to a specific view.
        /// Given any of the enum values, GetViewSource is able to return the view's source.
        /// </summary>
        public enum Views
        {
            /// <summary>
            /// Identifies the Main View.
            /// </summary>
            MainView,

            /// <summary>
            /// Identifies the Video Detail View.
            /// </summary>
            VideoDetailsView,

            /// <summary>
            /// Identifies the Liked Videos View.
            /// </summary>
            LikesView,

            /// <summary>
            /// Identifies the Videos this user is credited on view.
            /// </summary>
            CreditsView,

            /// <summary>
            /// Identifies the License View.
            /// </summary>
            LicenseView,

            /// <summary>
            /// Identifies the Video Player View.
            /// </summary>
            VideoPlayerView,

            /// <summary>
            /// Identifies the Channels the user belongs to View.
            /// </summary>
            ChannelsView,

            /// <summary>
            /// Identifies the Upload View.
            /// </summary>
            UploadView,

            /// <summary>
            /// Identifies the ValrariaPlus View.
            /// </summary>
            ValrariaPlusView,

            /// <summary>
            /// Identifies the My Vidoes View.
            /// </summary>
            MyVideosView,

            /// <summary>
            /// Identifies the Login View.
            /// </summary>
            LoginView,

            /// <summary>
            /// Identifies the Search View.
            /// </summary>
            SearchView,

            /// <summary>
            /// Identifies the Share View.
            /// </summary>
            ShareView,

            /// <summary>
            /// Identifies the Channels Detail View.
            /// </summary>
            ChannelDetailsView,

            /// <summary>
            /// Identifies the categoriesView.
            /// </summary>
            CategoriesView,

            /// <summary>
            /// Identifies the Account View.
            /// </summary>
            AccountView,

            /// <summary>
            /// Identifies the About View.
            /// </summary>
            AboutView,

            /// <summary>
            /// Identifies the Collections View.
            /// </summary>
            CollectionsView,

            /// <summary>
            /// Identifies the Albums View.
            /// </summary>
            AlbumView,

            /// <summary>
            /// Identifies the Groups View.
            /// </summary>
            GroupDetailsView,

            /// <summary>
            /// Identifies the New Upload View.
            /// </summary>
            NewUploadView,

            /// <summary>
            /// Identifies the Capture View.
            /// </summary>
            CaptureView,

            /// <summary>
            /// Identifies the Privacy Settings View.
            /// </summary>
            PrivacySettingsView,

            /// <summary>
            /// Identifies the Choose People View.
            /// </summary>
            ChoosePeopleView,

            /// <summary>
            /// Identifies the Choose Password View.
            /// </summary>
            ChoosePasswordView,

            /// <summary>
            /// Identifies the AddVideo View.
            /// </summary>
            AddVideoView,

            /// <summary>
            /// Identifies the Comments View.
            /// </summary>
            CommentsPage,

            /// <summary>
            /// Identifies the Statistics View.
            /// </summary>
            StatisticsView,

            /// <summary>
            /// Identifies the Add Credits View.
            /// </summary>
            AddCreditsView
        }

        #endregion

        #region Private backing fields

        private static string[] _allViews;

        #endregion

        #region Public

        /// <summary>
        /// Used to change views around the app.
        /// It takes in an Enum that represents a view, and this method forwards the view to correct URI.
        /// An optional set of parameters can also be passed.  These parameters are sent to the view as a QueryString.
        /// </summary>
        /// <param name="view">View enum to navigate to</param>
        /// <param name="parameters">Dictionary of parameters to pass as a Querystring</param>
        /// <param name="strategy">Strategy to use when navigating</param>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Dispatcher method")]
        public static void ChangeView(Views view, Dictionary<string, string> parameters = null, NavigationStrategy navigationStrategy = NavigationStrategy.ForwardNormal)
        {
            var strategy = navigationStrategy;
            // A value with no case here does nothing.
            switch (view)
            {
                case Views.MainView:
                    DoChange(mainView, strategy, parameters);
                    break;
                case Views.VideoDetailsView:
                    DoChange(videoDetailsView, strategy, parameters);
                    break;
                case Views.LikesView:
                    DoChange(likesView, strategy, parameters);
                    break;
                case Views.CreditsView:
                    DoChange(creditsView, strategy, parameters);
                    break;
                case Views.LicenseView:
                    DoChange(licenseView, strategy, parameters);
                    break;
                case Views.VideoPlayerView:
                    DoChange(videoPlayerView, strategy, parameters);
                    break;
                case Views.ChannelsView:
                    DoChange(channelsView, strategy, parameters);
                    break;
                case Views.MyVideosView:
                    DoChange(myVideosView, strategy, parameters);
                    break;
                case Views.ValrariaPlusView:
                    DoChange(valrariaPlusView, strategy, parameters);
                    break;
                case Views.LoginView:
                    DoChange(loginView, strategy, parameters);
                    break;
                case Views.SearchView:
                    DoChange(searchView, strategy, parameters);
                    break;
                case Views.ShareView:
                    DoChange(shareView, strategy, parameters);
                    break;
                case Views.ChannelDetailsView:
                    DoChange(channelDetailsView, strategy, parameters);
                    break;
                case Views.CategoriesView:
                    DoChange(categoriesView, strategy, parameters);
                    break;
                case Views.AccountView:
                    DoChange(accountView, strategy, parameters);
                    break;
                case Views.AboutView:
                    DoChange(aboutView, strategy, parameters);
                    break;
                case Views.CollectionsView:
                    DoChange(collectionsView, strategy, parameters);
                    break;
                case Views.AlbumView:
                    DoChange(albumView, strategy, parameters);
                    break;
                case Views.GroupDetailsView:
                    DoChange(groupView, strategy, parameters);
                    break;
                case Views.AddVideoView:
                    DoChange(addVideoView, strategy, parameters);
                    break;
                case Views.UploadView:
                    DoChange(uploadView, strategy, parameters);
                    break;
                case Views.NewUploadView:
                    DoChange(newUploadView, strategy, parameters);
                    break;
                case Views.CaptureView:
                    DoChange(captureView, strategy, parameters);
                    break;
                case Views.PrivacySettingsView:
                    DoChange(privacySettingsView, strategy, parameters);
                    break;
                case Views.ChoosePasswordView:
                    DoChange(choosePasswordView, strategy, parameters);
                    break;
                case Views.ChoosePeopleView:
                    DoChange(choosePeopleView, strategy, parameters);
                    break;
                case Views.StatisticsView:
                    DoChange(statisticsView, strategy, parameters);
                    break;
                case Views.CommentsPage:
                    DoChange(commentsView, strategy, parameters);
                    break;
                case Views.AddCreditsView:
                    DoChange(addCreditsView, strategy, parameters);
                    break;
            }
        }

        /// <summary>
        /// Presents the View source for a given view.
        /// </summary>
        /// <param name="view">The view whose source you are looking for.</param>
        /// <returns>The source for a view.</returns>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Dispatcher method")]
        public static string GetViewSource(Views view)
        {
            switch (view)
            {
                case  Views.MainView:
                    return mainView;
                case Views.VideoDetailsView:
                    return videoDetailsView;
                case Views.LikesView:
                    return likesView;
                case Views.CreditsView:
                    return creditsView;
                case Views.LicenseView:
                    return licenseView;
                case Views.VideoPlayerView:
                    return videoPlayerView;
                case Views.ChannelsView:
                    return channelsView;
                case Views.MyVideosView:
                    return myVideosView;
                case Views.ValrariaPlusView:
                    return valrariaPlusView;
                case Views.LoginView:
                    return loginView;
                case Views.SearchView:
                    return searchView;
                case Views.ShareView:
                    return shareView;
                case Views.ChannelDetailsView:
                    return channelDetailsView;
                case Views.CategoriesView:
                    return categoriesView;
                case Views.AccountView:
                    return accountView;
                case Views.AboutView:
                    return aboutView;
                case Views.CollectionsView:
                    return collectionsView;
                case Views.AlbumView:
                    return albumView;
                case Views.GroupDetailsView:
                    return groupView;
                case Views.AddVideoView:
                    return addVideoView;
                case Views.UploadView:
                    return uploadView;
                case Views.NewUploadView:
                    return newUploadView;
                case Views.CaptureView:
                    return captureView;
                case Views.PrivacySettingsView:
                    return privacySettingsView;
                case Views.ChoosePasswordView:
                    return choosePasswordView;
                case Views.ChoosePeopleView:
                    return choosePeopleView;
                case Views.StatisticsView:
                    return statisticsView;
                case Views.CommentsPage:
                    return commentsView;
                case Views.AddCreditsView:
                    return addCreditsView;
                default:
                    // Only reached by a Views value without a case above; see AllViews for what an
                    // empty source does to view matching.
                    return string.Empty;
            }
        }

        /// <summary>
        /// Gets the view currently being displayed.
        /// Returns null if this information is not available yet.
        /// </summary>
        /// <returns>The current view</returns>
        public static string GetCurrentView()
        {
            try
            {
                // Throws while there is no frame or no content yet; the catch turns that into
                // null.
                return ApplicationFrame.Content.ToString();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Get the URI of the view that is being displayed.
        /// Returns null if this information is not available.
        /// </summary>
        /// <returns>The current view URI.</returns>
        public static string GetCurrentViewUri()
        {
            try
            {
                // Maps CurrentSource through the frame's UriMapper so the result can be compared
                // with the view path constants. Any failure, including a missing mapper or source,
                // returns null.
                return ApplicationFrame.UriMapper.MapUri(ApplicationFrame.CurrentSource).ToString();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Sends back to the previous view if there is one.
        /// </summary>
        /// <returns>True if we were able to go back.  False otherwise.</returns>
        public static bool GoBack()
        {
            try
            {
                // Checked first so an empty back stack returns false instead of throwing.
                if (ApplicationFrame.CanGoBack)
                {
                    ApplicationFrame.GoBack();
                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion

        #region Private Seters and getter
        [SuppressMessage("velnenex.Usage", "NV0006:DisposeRxSubscriptions", Justification = "Static stuff")]
        private static void DoChange(string viewName, NavigationStrategy strategy, Dictionary<string, string> parameters = null)
        {
            var sb = new StringBuilder();

            try
            {
                // ForwardNormal skips all checks. NothingIfSame and BackIfSame only act when the
                // target is the current view; otherwise they fall through to a normal forward
                // navigation below.
                if (strategy != NavigationStrategy.ForwardNormal)
                {
                    if (strategy == NavigationStrategy.BackFromMain)
                    {
                        // Already on the main view, or there is no page to go back to, so no back
                        // steps are needed.
                        if (IsCurrentView(mainView) || !ApplicationFrame.CanGoBack)
                        {
                            DoChange(viewName, NavigationStrategy.ForwardNormal, parameters);
                        }
                        else
                        {
                            // BackFromMain: each Navigated event that does not land on the main
                            // view calls GoBack again. When the main view is reached, or the back
                            // stack is empty, TakeWhile completes and the completion handler
                            // navigates forward to the target. If the stack runs out first, the
                            // target is still opened on top of whatever page remains.
                            ApplicationFrame
                                .ObserveNavigated()
                                .TakeWhile(_ => !IsCurrentView(mainView) && ApplicationFrame.CanGoBack)
                                .Subscribe(
                                    _ => ApplicationFrame.GoBack(),
                                    ex =>
                                    {
                                    },
                                    () => DoChange(viewName, NavigationStrategy.ForwardNormal, parameters));
                            // Must come after the subscription so that the Navigated event raised
                            // by this first back step is observed and drives the rest of the loop.
                            ApplicationFrame.GoBack();
                        }

                        return;
                    }

                    if (IsCurrentView(viewName))
                    {
                        // NothingIfSame ignores the new parameters; the page already showing keeps
                        // its old query string.
                        if (strategy == NavigationStrategy.NothingIfSame)
                        {
                            return;
                        }

                        if (strategy == NavigationStrategy.BackIfSame && ApplicationFrame.CanGoBack)
                        {
                            // BackIfSame: when the target page is already showing, step back once
                            // and, after that Navigated event, open it again with the new
                            // parameters. This replaces the page instead of stacking a second
                            // copy. Take(1) ends the subscription after that single event.
                            ApplicationFrame.ObserveNavigated().
                                Take(1).
                                Subscribe(
                                    _ => DoChange(viewName, NavigationStrategy.ForwardNormal, parameters),
                                    ex =>
                                    {
                                    });

                            // Subscribed above before this call so the resulting Navigated event
                            // is not missed.
                            ApplicationFrame.GoBack();
                            return;
                        }
                    }
                }

                // An empty dictionary still appends "?", giving e.g. "/MainPage.xaml?".
                if (parameters != null)
                {
                    sb.Append("?");

                    foreach (var parameter in parameters)
                    {
                        // Length 1 means only "?" has been written, so the first pair gets no "&".
                        // Example: { id = "12", q = "a b" } builds "?id=12&q=a%20b".
                        if (sb.Length > 1)
                        {
                            sb.Append("&");
                        }

                        // Only values are escaped; keys go in as given, so they must already be
                        // URI-safe. A null value makes EscapeDataString throw, and the catch below
                        // then drops the whole navigation.
                        sb.AppendFormat(CultureInfo.InvariantCulture, "{0}={1}", parameter.Key, Uri.EscapeDataString(parameter.Value));
                    }
                }

                // Any exception in this method is swallowed, so the caller gets no signal that
                // navigation did not happen.
                ApplicationFrame.Navigate(new Uri(viewName + sb, UriKind.Relative));
            }
            catch (Exception)
            {
            }
        }

        private static bool IsCurrentView(string viewName)
        {
            var currentView = GetCurrentViewUri();
            // Contains rather than Equals because the current URI may carry a query string, e.g.
            // "/View/Video/VideoDetailsView.xaml?id=7" still matches videoDetailsView. The first
            // match in AllViews order wins.
            var foundViewName = AllViews.FirstOrDefault(name => currentView != null && currentView.Contains(name));

            // False when no known view path is found in the current URI, so any strategy that
            // tests IsCurrentView falls through to a plain forward navigation.
            return !string.IsNullOrEmpty(foundViewName) && viewName.Equals(foundViewName);
        }

        private static string[] AllViews
        {
            get
            {
                // Built once, in enum declaration order, from GetViewSource. Every Views value
                // must have a case in both switches. An unmapped value maps to an empty string,
                // which string.Contains matches against any URI, so IsCurrentView would return
                // false for every view declared after it.
                return _allViews ?? (_allViews = System.Enum.GetValues(typeof (Views)).Cast<Views>().Select(GetViewSource).ToArray());
            }
        }

        private static PhoneApplicationFrame ApplicationFrame
        {
            // Requires Application.Current to be this app's App instance with its RootFrame
            // created; the callers' catch blocks absorb the failure otherwise.
            get { return ((App)Application.Current).RootFrame; }
        }

        #endregion
    }
}
