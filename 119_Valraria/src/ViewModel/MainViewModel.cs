/*
 * Drives the app's main screen: it loads and exposes the staff-picked video, featured channels,
 * categories, the subscription feed and the login/sign-up credentials, and routes the screen's
 * commands to other views or to the browser. Work begins in CheckConnection, which sends an echo
 * request when the network is up and, once the echo succeeds, calls loadData to send the screen's
 * requests. Every request goes through SendRequest and returns in HandleResponse, which sends each
 * reply by its RequestType to a handler that fills a bound property. A successful login or sign-up
 * runs changeLoginState, which sends the requests for user-specific data. Later refreshes arrive
 * as MainViewArgs messages through the messenger registration made in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Threading;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Phone.Tasks;
using Valraria.Business;
using Valraria.Business.Tracking;
using Valraria.Constants;
using Valraria.Common;
using Valraria.InfraStructure;
using Valraria.InfraStructure.Utilities;
using Valraria.InfraStructure.Utilities.Enum;
using Valraria.InfraStructure.Utilities.Manager;
using Valraria.InfraStructure.Utilities.Multimedia;
using Valraria.InfraStructure.Utilities.Parser;
using Valraria.InfraStructure.Utilities.Settings;
using Valraria.InfraStructure.ValrariaApi.Activities;
using Valraria.Model.AppStorage.Entities;
using Valraria.Model.DataContracts;
using Valraria.Model.DataContracts.Channel;
using Valraria.Model.DataContracts.Categories;
using Valraria.Model.DataContracts.MyVideos;
using Valraria.Model.DataContracts.People;
using Valraria.Model.DataContracts.VideoEntities;
using Valraria.Resources.Localization;
using Valraria.Common.Logging;
using Valraria.Support;
using Valraria.Model.DataContracts.Comments;
using Valraria.ViewModel.TrackingHelper;
using Valraria.Business.Uploading;
using Valraria.Entities;
namespace Valraria.ViewModel
{
   public sealed class MainViewModel : RequestBase
    {
        #region private fields
        /// <summary>
        /// Keeps the staff-picked description with line-break tags already removed, so the UI gets
        /// plain text.
        /// </summary>
        private string staffPickedVideoDescription = string.Empty;
        private string email = string.Empty;
        private string password = string.Empty;
        private string userName = string.Empty;
        /// <summary>
        /// First item of the staff-picks channel, set only by HandleChannelVideosResponse.
        /// </summary>
        private ChannelVideoItem _staffPickedVideo;
        /// <summary>
        /// Paged subscription feed. It is rebuilt when page "1" arrives and extended for later
        /// pages.
        /// </summary>
        private AsyncPagingCollectionView<Videos> subscriptionsWithPaging;
        private ObservableCollection<FeaturedItem> featuredChannels;
        private string userWelcomeText = string.Empty;
        private ObservableCollection<CategoryItem> categoriesList = new ObservableCollection<CategoryItem>();
        private ObservableCollection<Videos> _subscriptions = new ObservableCollection<Videos>();
        private string featuredThumbnail = string.Empty;
        /// <summary>
        /// Shared by LoginPageShown and startLogin: true sends the login request, false sends the
        /// registration request.
        /// </summary>
        private bool loginSelected;
        /// <summary>
        /// Id of the staff-picked video. openVideo falls back to it when the command has no
        /// parameter.
        /// </summary>
        private string featuredVideoID = string.Empty;
        #endregion

        #region Constructor
        /// <summary>
        /// Commands are created before loadUserSettings runs, so bindings never see a null command.
        /// </summary>
        public MainViewModel()
        {
            RegisterCommands();
            // Copies the stored credentials into the bound properties. Their setters write back to
            // UserSettings only when a value differs.
            loadUserSettings();
            // Subscribes the loadData(MainViewArgs) overload, so other views can ask this screen
            // to refresh by sending a MainViewArgs message.
            Messenger.Default.Register<MainViewArgs>(this, loadData);
        }
        #endregion

        #region Cleanup
        /// <summary>
        /// Empties and drops the featured channel and category collections after base cleanup.
        /// After this, CategoriesList and FeaturedChannels return null, and channel-info replies
        /// are skipped because featuredChannels is null.
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();
            if (featuredChannels != null)
            {
                featuredChannels.Clear();
                featuredChannels = null;
            }

            if (categoriesList != null)
            {
                categoriesList.Clear();
                categoriesList = null;
            }
        }
        #endregion

        #region Check Connection
        /// <summary>
        /// Only set while waiting for an address change. Both the address-change handler and the
        /// tick handler stop it and set it to null, so whichever fires first ends the wait.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer timer;
        /// <summary>
        /// With a network up, it checks the service with the echo request, and a successful echo
        /// starts loadData. With no network but Wi-Fi or cellular data switched on, it waits up to
        /// 15 seconds for an address change before warning. With both radios off, it shows the
        /// no-network note at once.
        /// </summary>
        public void CheckConnection()
        {
            if (NetworkAvailability.IsNetworkAvailable)
            {
                echoValrariaAPI();
            }
            else
            {
                if (DeviceNetworkInformation.IsWiFiEnabled || DeviceNetworkInformation.IsCellularDataEnabled)
                {
                    NetworkChange.NetworkAddressChanged += NetworkChange_NetworkAddressChanged;
                    timer = new System.Windows.Threading.DispatcherTimer();
                    timer.Interval = TimeSpan.FromSeconds(15);
                    timer.Tick += timer_Tick;
                    timer.Start();
                }
                else
                {
                    ErrorMessages.ShowNote(AppResources.ERROR_NETWORK_CAPTION, AppResources.ERROR_NO_NETWORK_AVAILABLE_MESSAGE);
                }
            }
        }

        /// <summary>
        /// An address change cancels the pending timer and unsubscribes before calling
        /// CheckConnection again, so each wait runs the check one more time at most.
        /// </summary>
        private void NetworkChange_NetworkAddressChanged(object sender, EventArgs e)
        {
            if (timer != null)
            {
                timer.Stop();
                timer = null;
            }
            NetworkChange.NetworkAddressChanged -= NetworkChange_NetworkAddressChanged;
            CheckConnection();
        }

        /// <summary>
        /// After 15 seconds with no address change, the no-IP note is shown only if the network is
        /// still unavailable.
        /// </summary>
        void timer_Tick(object sender, EventArgs e)
        {
            if (timer != null)
            {
                timer.Stop();
                timer = null;
            }
            if (!NetworkAvailability.IsNetworkAvailable)
            {
                ErrorMessages.ShowNote(AppResources.ERROR_NETWORK_CAPTION, AppResources.ERROR_NO_IP_ADDRESS_MESSAGE);
            }
        }
        #endregion

        #region Remote Calls
        /// <summary>
        /// Runs after a successful echo. A logged-in user also gets the watch-later request tagged
        /// "initial" and a MyVideosArgs message, which carries true, unlike the navigation
        /// commands. Featured channels and categories are requested for everyone.
        /// </summary>
        private void loadData()
        {
            if (UserSettings.Instance.IsLoggedIn)
            {
                getWatchLater("initial");
                getRecommendVideo();
                Messenger.Default.Send<MyVideosArgs>(new MyVideosArgs(ViewHandler.Views.MyVideosView, MyVideosArgs.MyVideosViewIds.All, true));
            }
            else
            {
                getRecommendVideo();
            }

            getFeaturedChannels();
            getCategories();
        }

        /// <summary>
        /// Asks the offer service every time it is read. openValrariaPlusView uses it to choose
        /// between the two store pages.
        /// </summary>
        public bool ShowDevicePromotionalOffer
        {

            get
            {
                return this.Services().ValrariaOfferService.HasOffer(DeviceManufacturer.Nokia);
            }
        }
        #endregion

        #region Commands
        public RelayCommand<string> VideoCommand { get; private set; }
        public RelayCommand<string> LoginViewCommand { get; private set; }
        public RelayCommand LoginCommand { get; private set; }
        public RelayCommand ForgotPasswordCommand { get; private set; }
        public RelayCommand MoreCommand { get; private set; }
        public RelayCommand UploadCommand { get; private set; }
        public RelayCommand UploadManagerCommand { get; private set; }
        public RelayCommand<string> ValrariaPlusCommand { get; private set; }
        public RelayCommand MyVideosCommand { get; private set; }
        public RelayCommand LikesCommand { get; private set; }
        public RelayCommand WatchLaterCommand { get; private set; }
        public RelayCommand MyAlbumCommand { get; private set; }
        public RelayCommand MyGroupsCommand { get; private set; }
        public RelayCommand MyChannelsCommand { get; private set; }
        public RelayCommand SearchCommand { get; private set; }
        public RelayCommand AccountCommand { get; private set; }
        public RelayCommand AboutCommand { get; private set; }
        public RelayCommand TermsOfServiceCommand { get; private set; }

        public RelayCommand<FeaturedItem> SelectedChannel { get; private set; }
        public RelayCommand<CategoryItem> SelectedCategory { get; private set; }
        #endregion

        /// <summary>
        /// Maps each bound command to its private handler. The channel and category commands pass
        /// the tapped item, which can be null.
        /// </summary>
        private void RegisterCommands()
        {
            VideoCommand = new RelayCommand<string>(openVideo);
            LoginViewCommand = new RelayCommand<string>(openLoginView);
            LoginCommand = new RelayCommand(startLogin);
            ForgotPasswordCommand = new RelayCommand(forgotPassword);

            MoreCommand = new RelayCommand(showMore);
            UploadCommand = new RelayCommand(openCaptureView);
            UploadManagerCommand = new RelayCommand(openUploadManagerView);
            ValrariaPlusCommand = new RelayCommand<String>((String parameter) => { openValrariaPlusView(parameter); });

            MyVideosCommand = new RelayCommand(openMyVideosView);
            LikesCommand = new RelayCommand(openMyVideosLikesView);
            WatchLaterCommand = new RelayCommand(openMyVideosWatchLaterView);
            MyAlbumCommand = new RelayCommand(OpenMyAlbum);
            MyGroupsCommand = new RelayCommand(OpenMyGroups);
            MyChannelsCommand = new RelayCommand(OpenMyChannels);

            SearchCommand = new RelayCommand(openSearchView);
            AccountCommand = new RelayCommand(openAccountView);
            AboutCommand = new RelayCommand(openAboutView);
            TermsOfServiceCommand = new RelayCommand(termsOfService);

            SelectedChannel = new RelayCommand<FeaturedItem>((FeaturedItem msg) => { openChannel(msg); });
            SelectedCategory = new RelayCommand<CategoryItem>((CategoryItem msg) => { openCategory(msg); });
        }

        /// <summary>
        /// The three collection commands send the same CollectionArgs message and differ only in
        /// the "panItem" value, which tells the collections view which pane to open.
        /// </summary>
        private void OpenMyChannels()
        {
            Messenger.Default.Send<CollectionArgs>(new CollectionArgs(ViewHandler.Views.CollectionsView, null, CollectionArgs.CollectionIds.All, false));
            Dictionary<string, string> vars = new Dictionary<string, string>();
            vars.Add("panItem", "MyChannels");
            ViewHandler.ChangeView(ViewHandler.Views.CollectionsView, vars);
        }

        private void OpenMyGroups()
        {
            Messenger.Default.Send<CollectionArgs>(new CollectionArgs(ViewHandler.Views.CollectionsView, null, CollectionArgs.CollectionIds.All, false));
            Dictionary<string, string> vars = new Dictionary<string, string>();
            vars.Add("panItem", "MyGroups");
            ViewHandler.ChangeView(ViewHandler.Views.CollectionsView, vars);
        }

        private void OpenMyAlbum()
        {
            Messenger.Default.Send<CollectionArgs>(new CollectionArgs(ViewHandler.Views.CollectionsView, null, CollectionArgs.CollectionIds.All, false));
            Dictionary<string, string> vars = new Dictionary<string, string>();
            vars.Add("panItem", "MyAlbum");
            ViewHandler.ChangeView(ViewHandler.Views.CollectionsView, vars);
        }

        /// <summary>
        /// A null id uses the staff-picked video. If that has not loaded yet, featuredVideoID is
        /// empty and nothing happens. The VideoSelectedArgs message goes out before the view
        /// change, so the details view already has the id when it opens.
        /// </summary>
        private void openVideo(string id)
        {
            string videoId = id ?? featuredVideoID;
            if (string.IsNullOrEmpty(videoId))
            {
                return;
            }

            
            Messenger.Default.Send<VideoSelectedArgs>(new VideoSelectedArgs(videoId, ViewHandler.Views.VideoDetailsView, null, null, false));
            ViewHandler.ChangeView(ViewHandler.Views.VideoDetailsView, null, NavigationStrategy.BackFromMain);
            
        }

        /// <summary>
        /// "login" selects the login form and "signup" the sign-up form. Any other value leaves the
        /// form unchanged, and a null selection throws because Equals is called on it.
        /// </summary>
        private void openLoginView(string selection)
        {
            if (selection.Equals(loginRequest))
            {
                LoginPageShown = true;
            }
            else if (selection.Equals(signupRequest))
            {
                LoginPageShown = false;
            }

            ViewHandler.ChangeView(ViewHandler.Views.LoginView);
        }

        /// <summary>
        /// Uses the form chosen in openLoginView. It either sends the login request or registers a
        /// new user with the same email and password fields.
        /// </summary>
        private void startLogin()
        {
            if (loginSelected)
            {
                sendLoginRequest();
            }
            else
            {
                registerNewUser();
            }
        }

        /// <summary>
        /// Opens the password-reset page in the browser. Any exception from building the Uri or
        /// showing the task is swallowed, so the command returns with no feedback.
        /// </summary>
        private void forgotPassword()
        {
            WebBrowserTask webBrowserTask = new WebBrowserTask();
            try
            {
                webBrowserTask.Uri = new Uri("http://video.example/forgot_password", UriKind.Absolute);
                webBrowserTask.Show();
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Switches to the channels view, then sends it a VideoSelectedArgs message with an empty
        /// id.
        /// </summary>
        private void showMore()
        {
            ViewHandler.ChangeView(ViewHandler.Views.ChannelsView);
            Messenger.Default.Send(new VideoSelectedArgs(string.Empty, ViewHandler.Views.ChannelsView, null, null, false));
        }

        private void openCaptureView()
        {
            ViewHandler.ChangeView(ViewHandler.Views.CaptureView);
        }

        private void openUploadManagerView()
        {
            ViewHandler.ChangeView(ViewHandler.Views.UploadView);
        }

        /// <summary>
        /// When the device offer applies, it opens the device cart page instead of the plan page.
        /// As in the other browser commands, failures are swallowed.
        /// </summary>
        public void openValrariaPlusView(String parametter)
        {
            WebBrowserTask webBrowserTask = new WebBrowserTask();
            try
            {
                var uri = ShowDevicePromotionalOffer ? "http://video.example/cart/nokia" : "http://video.example/plus";
                webBrowserTask.Uri = new Uri(uri, UriKind.Absolute);
                webBrowserTask.Show();
                
                
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// The My Videos commands send the same MyVideosArgs message with false and choose the pane
        /// through "panItem": "videos", "likes" or "later".
        /// </summary>
        private void openMyVideosView()
        {
            Messenger.Default.Send<MyVideosArgs>(new MyVideosArgs(ViewHandler.Views.MyVideosView, MyVideosArgs.MyVideosViewIds.All, false));
            Dictionary<string, string> vars = new Dictionary<string, string>();
            vars.Add("panItem", "videos");
            ViewHandler.ChangeView(ViewHandler.Views.MyVideosView, vars);
            
        }

        private void openMyVideosLikesView()
        {
            Messenger.Default.Send<MyVideosArgs>(new MyVideosArgs(ViewHandler.Views.MyVideosView, MyVideosArgs.MyVideosViewIds.All, false));
            Dictionary<string, string> vars = new Dictionary<string, string>();
            vars.Add("panItem", "likes");
            ViewHandler.ChangeView(ViewHandler.Views.MyVideosView, vars);
            
        }

        private void openMyVideosWatchLaterView()
        {
            Messenger.Default.Send<MyVideosArgs>(new MyVideosArgs(ViewHandler.Views.MyVideosView, MyVideosArgs.MyVideosViewIds.All, false));
            Dictionary<string, string> vars = new Dictionary<string, string>();
            vars.Add("panItem", "later");
            ViewHandler.ChangeView(ViewHandler.Views.MyVideosView, vars);
            
        }

        private void openCollectionsView()
        {
            Messenger.Default.Send<CollectionArgs>(new CollectionArgs(ViewHandler.Views.CollectionsView, null, CollectionArgs.CollectionIds.All, false));
            ViewHandler.ChangeView(ViewHandler.Views.CollectionsView);
        }

        private void openSearchView()
        {
            ViewHandler.ChangeView(ViewHandler.Views.SearchView);
        }

        private void openAccountView()
        {
            Messenger.Default.Send<AccountArgs>(new AccountArgs(ViewHandler.Views.AccountView));
            ViewHandler.ChangeView(ViewHandler.Views.AccountView);
        }

        private void openAboutView()
        {
            ViewHandler.ChangeView(ViewHandler.Views.AboutView);
        }

        private void termsOfService()
        {
            WebBrowserTask webBrowserTask = new WebBrowserTask();
            try
            {
                webBrowserTask.Uri = new Uri("http://video.example/terms", UriKind.Absolute);
                webBrowserTask.Show();
            }
            catch (Exception)
            { }
        }

        #region Open Channel Feed
        /// <summary>
        /// Null items are ignored. Returns null only to suit the lambda form used in
        /// RegisterCommands.
        /// </summary>
        private object openChannel(FeaturedItem item)
        {
            if (item != null)
            {
                OpenChannel(item.Id,item.Title);
            }

            return null;
        }

        /// <summary>
        /// Public so callers outside the command can open a channel by id and title. The message is
        /// sent before navigating, so the details view knows which channel to load.
        /// </summary>
        public void OpenChannel(string id, string title)
        {
            Messenger.Default.Send<ChannelSelectedArgs>(new ChannelSelectedArgs(ViewHandler.Views.ChannelDetailsView, id, title, false, false));
            ViewHandler.ChangeView(ViewHandler.Views.ChannelDetailsView, null, NavigationStrategy.ForwardNormal);
        }
        #endregion

        #region Open Category Info
        /// <summary>
        /// Passes the category's Word and Name to the categories view, then moves forward to it. A
        /// null item does nothing.
        /// </summary>
        private object openCategory(CategoryItem item)
        {
            if (item != null)
            {
                Messenger.Default.Send<SelectedCategoryArgs>(new SelectedCategoryArgs(ViewHandler.Views.CategoriesView, item.Word, item.Name));
                ViewHandler.ChangeView(ViewHandler.Views.CategoriesView, null, NavigationStrategy.ForwardNormal);
            }

            return null;
        }
        #endregion

        #region Public Fields
        /// <summary>
        /// Callers must pass a non-null string, since Equals is called on the value. A changed
        /// value is saved to UserSettings at once. The change notice is raised even when the value
        /// is unchanged.
        /// </summary>
        public string Email
        {
            get
            {
                return email;
            }

            set
            {
                if (!value.Equals(email))
                {
                    UserSettings.Instance.Email = value;
                    email = value;
                }

                RaisePropertyChanged(emailPropertyName);
            }
        }

        /// <summary>
        /// Needs a non-null value, like Email. It saves and notifies only on a real change.
        /// </summary>
        public string UserName
        {
            get
            {
                return userName;
            }

            set
            {
                if (!value.Equals(userName))
                {
                    UserSettings.Instance.UserName = value;
                    userName = value;

                    RaisePropertyChanged(userNamePropertyName);
                }
            }
        }

        /// <summary>
        /// A null or empty value becomes the localized default password text. That text is neither
        /// saved to UserSettings nor announced with a change notice. A changed non-empty value is
        /// saved and announced.
        /// </summary>
        public string Password
        {
            get
            {
                return password;
            }

            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    password = AppResources.LOGIN_PASSWORDDEFAULT_STRING;
                }
                else
                {
                    if (!value.Equals(password))
                    {
                        UserSettings.Instance.UserPassword = value;
                        password = value;

                        RaisePropertyChanged(passwordPropertyName);
                    }
                }
            }
        }

        /// <summary>
        /// Null or empty values are ignored, so a failed thumbnail lookup keeps the previous image.
        /// </summary>
        public string FeaturedThumbnail
        {
            get
            {
                return featuredThumbnail;
            }

            set
            {
                if (!(string.IsNullOrEmpty(value)) && value != featuredThumbnail)
                {
                    featuredThumbnail = value;

                    RaisePropertyChanged(featuredThumbnailPropertyName);
                }
            }
        }

        public string StaffPickedVideoDescription
        {
            get
            {
                return staffPickedVideoDescription;
            }

            // Only "<br />" and "<br/>" are stripped. For example, "Great<br />clip" is stored as
            // "Greatclip". Null or empty input keeps the old description.
            set
            {
                if (!(string.IsNullOrEmpty(value)) && value != staffPickedVideoDescription)
                {
                    string parsedValue = value;
                    parsedValue = parsedValue.Replace("<br />", string.Empty).Replace("<br/>", string.Empty);
                    staffPickedVideoDescription = parsedValue;

                    RaisePropertyChanged("StaffPickedVideoDescription");
                }
            }
        }

        public ObservableCollection<FeaturedItem> FeaturedChannels
        {
            get
            {
                return featuredChannels;
            }

            // Null or the same instance is ignored. Otherwise the old collection is cleared before
            // it is replaced, so anything still holding the old instance sees it emptied.
            set
            {
                if (value != null && !value.Equals(featuredChannels))
                {
                    if (featuredChannels != null)
                    {
                        featuredChannels.Clear();
                        featuredChannels = null;
                    }

                    featuredChannels = value;
                    RaisePropertyChanged(featuredChannelsPropertyName);
                }
            }
        }

        public ChannelVideoItem StaffPickedVideo
        {
            get
            {
                return _staffPickedVideo;
            }

            set
            {
                // Ignores null and equal values, so a failed staff-picks reply leaves the current
                // video shown.
                if (value != null && !value.Equals(_staffPickedVideo))
                {
                    _staffPickedVideo = value;

                    RaisePropertyChanged(fStaffPickedVideoPropertyName);
                }
            }
        }

        public ObservableCollection<CategoryItem> CategoriesList
        {
            get
            {
                return categoriesList;
            }

            // Same replacement rule as FeaturedChannels: null or the same instance is ignored, and
            // the old list is cleared first.
            set
            {
                if (value != null && !value.Equals(categoriesList))
                {
                    if (categoriesList != null)
                    {
                        categoriesList.Clear();
                        categoriesList = null;
                    }

                    categoriesList = value;
                    RaisePropertyChanged(categoriesPropertyName);
                }
            }
        }

        /// <summary>
        /// Bound view of loginSelected. The change notice fires only when the mode actually flips.
        /// </summary>
        public bool LoginPageShown
        {
            get
            {
                return loginSelected;
            }

            set
            {
                if (value != loginSelected)
                {
                    loginSelected = value;
                    RaisePropertyChanged(loginPageShownPropertyName);
                }
            }
        }

        public string UserWelcomeText
        {
            get { return userWelcomeText; }
            // Needs a non-null value, since Equals is called on it. It is set from
            // HandlePeopleInfoResponse after the profile loads.
            set
            {
                if (!value.Equals(userWelcomeText))
                {
                    userWelcomeText = value;
                    RaisePropertyChanged(userWelcomeTextPropertyName);
                }
            }
        }

        public ObservableCollection<Videos> Subscriptions
        {
            get { return _subscriptions; }
            // Same replacement rule as the other collections: the old instance is cleared and
            // dropped before the new one is stored.
            set
            {
                if (value != null && !value.Equals(_subscriptions))
                {
                    if (_subscriptions != null)
                    {
                        _subscriptions.Clear();
                        _subscriptions = null;
                    }
                    _subscriptions = value;
                    RaisePropertyChanged(subscriptionCollectionPropertyName);
                }
            }
        }

        public AsyncPagingCollectionView<Videos> SubscriptionsWithPaging
        {
            get { return subscriptionsWithPaging; }
            // Has no equality check, so every assignment raises the change notice, including a
            // fresh page-one rebuild.
            set
            {
                subscriptionsWithPaging = value;
                RaisePropertyChanged("SubscriptionsWithPaging");
            }
        }
        #endregion

        #region Remote API calls
        /// <summary>
        /// Sets SyncCount to 1 before sending. If the URL builder reports an error or returns an
        /// empty URL, no request goes out, so SyncCount is reset here and the sign-up error is
        /// shown. Otherwise HandleRegistrationResponse or HandleErrorResponse resets it.
        /// </summary>
        private void registerNewUser()
        {
            SyncCount = 1;

            bool hasError;
            var regUrl = RegistrationMethods.GetRegisterNewUserUrl(out hasError, email, password, userName, Valraria.InfraStructure.Utilities.Enum.PermissionLevel.delete);
            if (!hasError && !string.IsNullOrEmpty(regUrl))
            {
                SendRequest(new RequestInfo(RequestInfo.RequestType.Registration, regUrl, "GET"));
            }
            else
            {
                SyncCount = 0;

                ErrorMessages.ShowNote(AppResources.ERROR_SIGNUP_CAPTION, AppResources.ERROR_SIGNUP_MESSAGE);
            }
        }

        /// <summary>
        /// Same SyncCount handling as registerNewUser, but it sends a POST and a failed URL build
        /// shows the login error.
        /// </summary>
        private void sendLoginRequest()
        {
            SyncCount = 1;

            bool hasError;
            var loginUrl = Login.GetLogin(out hasError, email, password, Valraria.InfraStructure.Utilities.Enum.PermissionLevel.delete);
            if (!hasError && !string.IsNullOrEmpty(loginUrl))
            {
                SendRequest(new RequestInfo(RequestInfo.RequestType.Login, loginUrl, "POST"));
            }
            else
            {
                SyncCount = 0;
                ErrorMessages.ShowNote(AppResources.ERROR_LOGIN_CAPTION, AppResources.ERROR_LOGIN_MESSAGE);
            }
        }

        /// <summary>
        /// Requests videos of the "staffpicks" channel. HandleChannelVideosResponse uses only the
        /// first returned item.
        /// </summary>
        private void getRecommendVideo()
        {
            bool hasError;
	    var channelId = "staffpicks";
            string videoUrl = Channels.GetVideosUrl(out hasError, channelId, true, 1, 1);
            if (!hasError && !string.IsNullOrEmpty(videoUrl))
            {
                 SendRequest(new RequestInfo(RequestInfo.RequestType.ChannelVideos, videoUrl, "GET"));
            }
        }

        /// <summary>
        /// The video id is passed as the request's message id. The reply sets FeaturedThumbnail to
        /// the large landscape thumbnail.
        /// </summary>
        private void getPopularVideosThumbnails(string videoId)
        {
            bool hasError;
            string popularThumbnailUrl = VideoMethods.GetVideoThumbnailUrls(out hasError, videoId);
            if (!hasError && !string.IsNullOrEmpty(popularThumbnailUrl))
            {
                SendRequest(new RequestInfo(RequestInfo.RequestType.Thumbnail, popularThumbnailUrl, "GET", videoId));
            }
        }

        /// <summary>
        /// The reply replaces FeaturedChannels and then sends one channel-info request per channel.
        /// </summary>
        private void getFeaturedChannels()
        {
            string featuredChannelsUrl = Channels.GetFeaturedChannelsUrl();
            if (!string.IsNullOrEmpty(featuredChannelsUrl))
            {
                SendRequest(new RequestInfo(RequestInfo.RequestType.FeaturedChannels, featuredChannelsUrl, "GET"));
            }
        }

        private void getCategories()
        {
            string categoriesUrl = Valraria.InfraStructure.ValrariaApi.Activities.Categories.GetAllUrl();
            if (!string.IsNullOrEmpty(categoriesUrl))
            {
                SendRequest(new RequestInfo(RequestInfo.RequestType.CategoriesAll, categoriesUrl, "GET"));
            }
        }

        /// <summary>
        /// The channel id travels as the message id, so HandleChannelInfoResponse can find the
        /// matching item when the reply arrives.
        /// </summary>
        private void getChannelInfo(string channelId)
        {
            bool hasError;
            string channelInfoUrl = Channels.GetInfoUrl(out hasError, channelId);
            if (!hasError && !string.IsNullOrEmpty(channelInfoUrl))
            {
                SendRequest(new RequestInfo(RequestInfo.RequestType.ChannelInfo, channelInfoUrl, "GET", channelId));
            }
        }

        /// <summary>
        /// The message tag decides what happens on reply. "initial" and "update" only refresh the
        /// count, while a null tag, as sent after login, also navigates back.
        /// </summary>
        private void getWatchLater(string msg = null)
        {
            string watchLaterUrl = AlbumMethods.GetWatchLaterVideos(true, 1, 30);
            if (!string.IsNullOrEmpty(watchLaterUrl))
            {

                SendRequest(new RequestInfo(RequestInfo.RequestType.GetWatchLater, watchLaterUrl, "GET", msg));
            }
        }

        /// <summary>
        /// The reply stores the user id and profile, then starts the subscription feed, which needs
        /// that id.
        /// </summary>
        private void getUserInfo()
        {
            string strUrl = People.GetInfoUrl();
            if (!string.IsNullOrEmpty(strUrl))
            {
                 SendRequest(new RequestInfo(RequestInfo.RequestType.PeopleInfo, strUrl, "GET"));
            }
        }

        /// <summary>
        /// The first request CheckConnection sends. Its reply decides whether loadData runs or an
        /// error note appears.
        /// </summary>
        private void echoValrariaAPI()
        {
               string debugBacklogUrl = Tests.EchoTest();
               if (!string.IsNullOrEmpty(debugBacklogUrl))
               {
                   SendRequest(new RequestInfo(RequestInfo.RequestType.EchoTest, debugBacklogUrl, "GET"));
               }
        }
        #endregion

        #region HandleRemoteData
        /// <summary>
        /// Sends each reply to its handler by request type and ignores unknown types. Any
        /// exception, such as a failed deserialization or a missing nested object, is swallowed, so
        /// the bound state stays as it was.
        /// </summary>
        protected override void HandleResponse(string strResponse, RequestInfo info)
        {
            try
            {
                switch (info.MessageType)
                {
                    case RequestInfo.RequestType.ChannelVideos:
                        HandleChannelVideosResponse(strResponse); break;
                    case RequestInfo.RequestType.Thumbnail:
                        HandleThumbnailResponse(strResponse); break;
                    case RequestInfo.RequestType.FeaturedChannels:
                        HandleFeaturedChannelsResponse(strResponse); break;
                    case RequestInfo.RequestType.CategoriesAll:
                        HandleCategoriesResponse(strResponse); break;
                    case RequestInfo.RequestType.ChannelInfo:
                        HandleChannelInfoResponse(strResponse, info); break;
                    case RequestInfo.RequestType.Login:
                        HandleLoginResponse(strResponse); break;
                    case RequestInfo.RequestType.Registration:
                        HandleRegistrationResponse(strResponse); break;
                    case RequestInfo.RequestType.GetWatchLater:
                        HandleGetWatchLaterResponse(strResponse, info); break;
                    case RequestInfo.RequestType.PeopleInfo:
                        HandlePeopleInfoResponse(strResponse); break;
                    case RequestInfo.RequestType.EchoTest:
                        HandleEchoTestResponse(strResponse); break;
                    case RequestInfo.RequestType.VideoSubscriptions:
                        HandleVideoSubscriptions(strResponse); break;
                    default: break;
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// A missing feed or a reply for page "1" builds a new paging view with GetUserFeeds as its
        /// loader. Later pages are appended. For example, replies for pages 1, 2 and 3 give one
        /// view holding all three pages in order.
        /// </summary>
        private void HandleVideoSubscriptions(string strResponse)
        {
            VideoList info = new VideoList();
            info = ValrariaJsonConverter.Deserialize<VideoList>(strResponse);
            if (info.Status == "ok" && info.VideoCollection != null && info.VideoCollection.Videos != null)
            {
                if (SubscriptionsWithPaging == null || info.VideoCollection.Page == "1")
                {
                    SubscriptionsWithPaging = new AsyncPagingCollectionView<Videos>(info.VideoCollection.Videos, GetUserFeeds);
                }
                else
                {
                    SubscriptionsWithPaging.AddRange(info.VideoCollection.Videos);
                }
            }
      
        }

        /// <summary>
        /// Error code "304" shows the device time-settings note, and any other failure shows the
        /// generic service error. Only a status of "ok" goes on to loadData.
        /// </summary>
        private void HandleEchoTestResponse(string strResponse)
        {
            Test info = new Test();
            info = ValrariaJsonConverter.Deserialize<Test>(strResponse);
            if (info.Status != "ok")
            {
                if (info.EchoError.ErrorCode.Equals("304"))
                {
                    ErrorMessages.ShowNote(AppResources.ERROR_INVALID_TIMESETTINGS, AppResources.ERROR_INVALID_TIMESETTINGS_MSG);
                }
                else
                {
                    ErrorMessages.ShowNote(AppResources.ERROR_NETWORK_CAPTION, AppResources.ERROR_INTERNAL_SERVICE_ERROR);
                }
            }
            else
            {
                loadData();
            }
        }

        /// <summary>
        /// UserId must be stored before GetUserFeeds runs, because GetUserFeeds builds its URL from
        /// UserSettings.Instance.UserId.
        /// </summary>
        private void HandlePeopleInfoResponse(string strResponse)
        {
            PeopleInfo info = new PeopleInfo();
            info = ValrariaJsonConverter.Deserialize<PeopleInfo>(strResponse);
            if (info.Status == "ok" && info.Person != null)
            {
                //Store user info
                UserSettings.Instance.UserId = info.Person.Id;
                UserSettings.Instance.UserProfile = info.Person;
                GetUserFeeds();

                UserWelcomeText = AppResources.MAINPAGE_WELCOME_USER_STRING + " " + info.Person.DisplayName;
            }
        }

        /// <summary>
        /// The watch-later count is the number of videos in the reply. Whatever the reply status,
        /// an empty message id sends the user back, which is how the login view closes after
        /// changeLoginState.
        /// </summary>
        private void HandleGetWatchLaterResponse(string strResponse, RequestInfo info)
        {
            MyVideosWatchLater watchLater = new MyVideosWatchLater();
            watchLater = ValrariaJsonConverter.Deserialize<MyVideosWatchLater>(strResponse);
            if (watchLater.Status == "ok" && watchLater.Videos != null)
            {
                UserSettings.Instance.NumberOfWatchLater = watchLater.Videos.Video.Count();
            }

            if (info != null && string.IsNullOrEmpty(info.MessageId))
            {
                ViewHandler.GoBack();
              
            }
        }

        /// <summary>
        /// SyncCount is reset first. If the tokens are parsed, the user is logged in. If that still
        /// leaves the user logged out, a login request is sent with the same credentials. An empty
        /// reply does nothing and shows no note.
        /// </summary>
        private void HandleRegistrationResponse(string strResponse)
        {
            SyncCount = 0;
            if (!string.IsNullOrEmpty(strResponse))
            {
                if (Token.ParseAndStoreTokens(strResponse))
                {
                    changeLoginState(true);
                }

                if (!UserSettings.Instance.IsLoggedIn)
                {
                    // Registration was successful but we could not login.
                    // Try again explicitly.
                    sendLoginRequest();
                }
            }
        }

        /// <summary>
        /// Unlike registration, an empty reply or a token parse failure shows the login error
        /// whenever the user is still logged out afterwards.
        /// </summary>
        private void HandleLoginResponse(string strResponse)
        {
            SyncCount = 0;
            if (!string.IsNullOrEmpty(strResponse))
            {
                if (Token.ParseAndStoreTokens(strResponse))
                {
                    changeLoginState(true);
                }
            }

            if (!UserSettings.Instance.IsLoggedIn)
            {
                ErrorMessages.ShowNote(AppResources.ERROR_LOGIN_CAPTION, AppResources.ERROR_LOGIN_MESSAGE);
            }
        }

        /// <summary>
        /// Copies the description only onto the featured item whose Id matches the request's
        /// message id. Empty descriptions are skipped, so the item keeps its original text.
        /// </summary>
        private void HandleChannelInfoResponse(string strResponse, RequestInfo info)
        {
            ChannelInfo channelInfo = ValrariaJsonConverter.Deserialize<ChannelInfo>(strResponse);
            if (channelInfo.Status == "ok" && channelInfo.Channel != null && featuredChannels != null)
            {
                foreach (FeaturedItem item in featuredChannels)
                {
                    if (item.Id.Equals(info.MessageId) && !string.IsNullOrEmpty(channelInfo.Channel.Description))
                    {
                        item.Description = channelInfo.Channel.Description;
                    }
                }
            }
        }

        /// <summary>
        /// The collection is assigned before the channel-info requests go out, so each reply finds
        /// its item. For example, five featured channels lead to five more requests.
        /// </summary>
        private void HandleFeaturedChannelsResponse(string strResponse)
        {
            var data = ValrariaJsonConverter.Deserialize<FeaturedChannels>(strResponse);
            if(data.Item != null)
            {
                FeaturedChannels = new ObservableCollection<FeaturedItem>(data.Item);
                foreach (FeaturedItem item in data.Item)
                {
                    getChannelInfo(item.Id);
                }
            }
        }

        private void HandleCategoriesResponse(string strResponse)
        {
            var data = ValrariaJsonConverter.Deserialize<AllCategories>(strResponse);
            if (data.Status == "ok" && data.CategoriesInfo != null && data.CategoriesInfo.Category != null)
            {
                CategoriesList = new ObservableCollection<CategoryItem>(data.CategoriesInfo.Category);
            }
        }

        /// <summary>
        /// Picks the large landscape entry from the returned thumbnails, using getThumbnailInList.
        /// </summary>
        private void HandleThumbnailResponse(string strResponse)
        {
            Thumbnail thumbnailInfo = ValrariaJsonConverter.Deserialize<Thumbnail>(strResponse);
            if (thumbnailInfo.Status == "ok" && thumbnailInfo.ThumbnailsInfo.Thumbnails != null)
            {
                if (thumbnailInfo.ThumbnailsInfo.Thumbnails != null)
                {
                    FeaturedThumbnail = getThumbnailInList(ThumbnailSize.Large, thumbnailInfo.ThumbnailsInfo.Thumbnails, ThumbnailOrientation.Landscape);
                }
            }
        }

        /// <summary>
        /// Requires a total above zero, so an empty staff-picks channel leaves the previous video,
        /// id and description in place.
        /// </summary>
        private void HandleChannelVideosResponse(string strResponse)
        {
            ChannelVideos info = ValrariaJsonConverter.Deserialize<ChannelVideos>(strResponse);
            if (info.Status == "ok" && info.VideosInfo.VideoItems != null && info.VideosInfo.Total > 0)
            {
                StaffPickedVideo = info.VideosInfo.VideoItems[0];
                featuredVideoID = info.VideosInfo.VideoItems[0].VideoId;
                StaffPickedVideoDescription = info.VideosInfo.VideoItems[0].Description;
            }
        }

        /// <summary>
        /// Resets SyncCount so a failed login or sign-up request does not leave it at 1, then uses
        /// the base error handling.
        /// </summary>
        protected override void HandleErrorResponse(RequestInfo info)
        {
            SyncCount = 0;
            base.HandleErrorResponse(info);
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Each assignment goes through its property setter. Password falls back to the default
        /// text when nothing is stored.
        /// </summary>
        private void loadUserSettings()
        {
            UserName = UserSettings.Instance.UserName;
            Email = UserSettings.Instance.Email;
            Password = UserSettings.Instance.UserPassword;
        }

        private void saveUserSettings()
        {
            UserSettings.Instance.UserName = this.userName;
            UserSettings.Instance.Email = this.email;
            UserSettings.Instance.UserPassword = this.password;
        }

        /// <summary>
        /// On login it sets IsLoggedIn and OnlyWiFiUpload, saves the entered credentials, and
        /// requests the staff-picked video, profile and watch later. The watch-later request has no
        /// tag, so its reply navigates back. It then tells the account and My Videos views to
        /// refresh.
        /// </summary>
        private void changeLoginState(bool newState)
        {
            if (newState)
            {
                UserSettings.Instance.IsLoggedIn = true;
                UserSettings.Instance.OnlyWiFiUpload = true;
                saveUserSettings();

                getRecommendVideo();
                getUserInfo();
                getWatchLater();

                Messenger.Default.Send<AccountArgs>(new AccountArgs(ViewHandler.Views.AccountView));
                Messenger.Default.Send<MyVideosArgs>(new MyVideosArgs(ViewHandler.Views.MyVideosView, MyVideosArgs.MyVideosViewIds.All, true));           
            }
            else
            {
                UserSettings.Instance.IsLoggedIn = false;
            }
        }
        #endregion

        #region Activity Feed
        /// <summary>
        /// Page 1 asks for 12 videos and later pages ask for 50 each. For example, GetUserFeeds(2)
        /// requests 50 items. The paging view calls it with later page numbers.
        /// </summary>
        private void GetUserFeeds(int pageNumber = 1)
        {
            bool hasError;
            string activityUrl = VideoMethods.GetVideoSubscriptionsUrl(out hasError, UserSettings.Instance.UserId, pageNumber,pageNumber>1? 50:12, null, true);
            if (!hasError && !string.IsNullOrEmpty(activityUrl))
            {
                SendRequest(new RequestInfo(RequestInfo.RequestType.VideoSubscriptions, activityUrl, "GET"));
            }
        }
        #endregion

        /// <summary>
        /// Ignored unless it targets the main view and the network is available. All refreshes
        /// watch later and featured channels. All, None, Like and Collections refresh the
        /// staff-picked video, and for a logged-in user also watch later and the profile. Any other
        /// update value sends nothing.
        /// </summary>
        private void loadData(MainViewArgs e)
        {
            if (e != null && e.TargetView == ViewHandler.Views.MainView)
            {
                if (NetworkAvailability.IsNetworkAvailable)
                {
                    //Update watch later & featured channels regardless of
                    //whether we need to update the main page or not.
                    if (e.Update == MainViewArgs.MainViewUpdateIds.All)
                    {
                        getWatchLater("update");
                        getFeaturedChannels();
                    }

                    if (e.Update == MainViewArgs.MainViewUpdateIds.None || e.Update == MainViewArgs.MainViewUpdateIds.All || e.Update == MainViewArgs.MainViewUpdateIds.Like || e.Update == MainViewArgs.MainViewUpdateIds.Collections)
                    {
                        if (UserSettings.Instance.IsLoggedIn)
                        {
                            // If user is logged in, update the watchlater count.
                            getWatchLater("update");
                            // Update user profile information.
                            getUserInfo();
                            // Update recommended video.
                            getRecommendVideo();
                        }
                        else
                        {
                            getRecommendVideo();
                        }
                    }
                }
            }
        }
        #region override
        /// <summary>
        /// After the base handling of a user change, it requests the staff-picked video again.
        /// </summary>
        public override void OnUserChanged(String message)
        {
            base.OnUserChanged(message);
            getRecommendVideo();
        }
        #endregion

        #region PropertyName
        /// <summary>
        /// These strings must match the property names exactly, or bindings will not receive the
        /// change notices.
        /// </summary>
        const string userNamePropertyName = "UserName";
        const string passwordPropertyName = "Password";
        const string emailPropertyName = "Email";
        const string featuredThumbnailPropertyName = "FeaturedThumbnail";
        const string featuredChannelsPropertyName = "FeaturedChannels";
        const string fStaffPickedVideoPropertyName = "StaffPickedVideo";
        const string categoriesPropertyName = "CategoriesList";
        const string loginPageShownPropertyName = "LoginPageShown";
        const string userWelcomeTextPropertyName = "UserWelcomeText";
        const string subscriptionCollectionPropertyName = "Subscriptions";
        /// <summary>
        /// Command parameter values that openLoginView compares against to choose the login or
        /// sign-up form.
        /// </summary>
        const string loginRequest = "login";
        const string signupRequest = "signup";
        #endregion
    }
}
