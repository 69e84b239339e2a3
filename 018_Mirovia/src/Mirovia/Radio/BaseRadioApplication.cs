/*
 * Serves as the abstract phone Application base for a radio app and holds process-wide state in
 * static members. Controllers are created lazily through abstract factory methods that subclasses
 * implement, and the shared MediaElement is found inside the root frame's template once the frame
 * loads. The Launching, Activated, Deactivated and Closing handlers funnel into
 * MyAppLaunchingOrActivating and MyAppClosingOrDeActivating, which restore and save the menu
 * history, settings, reports and player. Playback starts in CheckContentType, an HTTP response
 * callback that reads the content type and opens the player page on the dispatcher, while
 * chooseStream picks a stream URL by score and quality. Alerts and the busy indicator are kept as
 * at most one popup of each kind on the instance, and static helpers walk the visual tree to
 * restyle list box items.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Media;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using System.IO.IsolatedStorage;
using Microsoft.Phone.Shell;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Mirovia.Radio.Pages;
using Mirovia.Media;
using Platform;
using Mirovia.Radio.UserControls;
using Microsoft.Phone.Controls.Primitives;
using System.Windows.Controls;
using Microsoft.Devices;
using Mirovia.Controller.Alerts;
using BaseRadioControllers.Controller;
using global::Media.Playlist;
using Mirovia.Controller.Menu;
using Logger.Log;
using System.Device.Location;
using System.Windows.Threading;
using System.Net.NetworkInformation;
using Reporting.Report;
using Microsoft.Phone.Info;
using System.Runtime.Serialization;

namespace Mirovia.Radio
{
    /// <summary>
    /// Every static accessor reaches the instance through getInstance, which casts
    /// Application.Current, so these statics only work while a subclass of this type is the running
    /// application.
    /// </summary>
    public abstract class BaseRadioApplication : Application
    {
        // menulistHistory key
        private const string MENULISTHISTORY_KEY = "menulisthistory";
        /// <summary>
        /// Assigned in the RootFrame.Loaded handler set up by Initialize_Radio_Application and null
        /// before that, so getMediaHandler returns null until the frame has loaded.
        /// </summary>
        public static System.Windows.Controls.MediaElement mMediaElement = null;
        /// <summary>
        /// Each of these controllers is created on first use by its Get accessor through the
        /// subclass factory. Dispose, and for the player also MyAppClosingOrDeActivating, reset a
        /// field to null so that the next access builds a fresh instance.
        /// </summary>
        protected static BaseRadioLaunchDataController mLaunchController = null;
        protected static BaseRadioSubscriptionController mSubscriptionController = null;
        protected static BasePlayerController mPlayerController = null;
        protected static BaseSubscriptionInfoController mSubInfoController = null;
        /// <summary>
        /// Backing field for GoHome; its setter also switches the root frame's opacity.
        /// </summary>
        private static bool mGoHome = false;
        /// <summary>
        /// Application_Launching sets this true and Application_Activated sets it false.
        /// MyAppLaunchingOrActivating calls Activate on the launch controller only when it is
        /// false.
        /// </summary>
        public static bool IsLaunching = true;
        /// <summary>
        /// Set true when closing or deactivating begins, and false at the end of
        /// MyAppLaunchingOrActivating and again in Application_Activated.
        /// </summary>
        private static bool mIsDeactivated;
        /// <summary>
        /// deleteXNAUpdateTimer stops this timer and clears it, so it must be non-null when that
        /// method is called.
        /// </summary>
        private DispatcherTimer mXNAUpdateTimer;

        public Microsoft.Phone.Controls.PhoneApplicationFrame RootFrame { get; protected set; }

        /// <summary>
        /// Bundles the request and the play parameters so they can travel as the async state of
        /// BeginGetResponse; CheckContentType casts the state back and passes the fields to
        /// PlayerPage.OpenPlayerPage.
        /// </summary>
        public class PlayerInfo
        {
            public PlayerInfo(System.Net.HttpWebRequest request, MiroviaAction action, string uri, string title, string formattype, string metadataurl, List<RadioStream> radioStreams = null)
            {
                this.request = request;
                this.action = action;
                this.uri = uri;
                this.title = title;
                this.formattype = formattype;
                this.metadataurl = metadataurl;
                this.radioStreams = radioStreams;
            }
            public System.Net.HttpWebRequest request;
            public BaseRadioApplication.MiroviaAction action;
            public string uri;
            public string title;
            public string formattype;
            public string metadataurl;
            public List<RadioStream> radioStreams;
        }
        /// <summary>
        /// DisplayError sets this, and closeErrorHandler reads it when the alert's OK button is
        /// pressed, navigates back if it is true and then clears it, so a single error causes at
        /// most one back navigation.
        /// </summary>
        private static bool mErrorIsGoBack = false;

        /// <summary>
        /// Starts out true in the constructor and is replaced by the phone theme's
        /// PhoneDarkThemeVisibility resource in a dispatcher callback queued at launch and at
        /// activation.
        /// </summary>
        public static bool DarkThemeUI { get; private set; }

        /// <summary>
        /// Maps a key to a list of menu items. It is saved to PhoneApplicationService state under
        /// MENULISTHISTORY_KEY on deactivation and closing, and restored in
        /// MyAppLaunchingOrActivating.
        /// </summary>
        public static Dictionary<string, List<RadioMenuItem>> mMenuItemListDictionary = null;
        public static Dictionary<string, List<RadioMenuItem>> MenuItemListDictionary
        {
            get
            {
                // Dispose sets the field to null, so the first read after that returns a new empty
                // dictionary rather than null.
                if (mMenuItemListDictionary == null)
                {
                    mMenuItemListDictionary = new Dictionary<string, List<RadioMenuItem>>();
                }
                return mMenuItemListDictionary;
            }
            set { mMenuItemListDictionary = value; }
        }

        /// <summary>
        /// While this is true the root frame is drawn fully transparent, so pages that are stepped
        /// back through by BackToHome and NavigateHome are not seen; setting it false makes the
        /// frame opaque again.
        /// </summary>
        public static bool GoHome
        {
            get { return mGoHome; }
            set
            {
                mGoHome = value;
                if (mGoHome)
                {
                    getInstance().RootFrame.Opacity = 0;
                }
                else
                {
                    getInstance().RootFrame.Opacity = 1;
                }
            }
        }

        public static BasePlayerController PC
        {
            get
            {
                return getPlayerController();
            }

            // The setter is empty, so the property is read-only in effect.
            private set { ;}
        }

        /// <summary>
        /// Holds latitude then longitude, filled in by the location watcher's PositionChanged
        /// handler; it stays null until the first fix arrives.
        /// </summary>
        private static double[] mLocation;
        public static double[] Location
        {
            get
            {
                return mLocation;
            }
            protected set
            {
                mLocation = value;
            }
        }

        /// <summary>
        /// Created once by getLocation and reused for later attempts, so its event handlers are
        /// attached only once.
        /// </summary>
        private static GeoCoordinateWatcher mWatcher = null;
        /// <summary>
        /// Ticks every 30 minutes and calls getLocation on each tick; the first tick comes 30
        /// minutes after construction, not at start.
        /// </summary>
        private static DispatcherTimer mGetLocationTimer = null;

        /// <summary>
        /// When the first flag is true, UseHighQualityAudio ignores the saved setting and the
        /// network and answers from debugStreamQuality.
        /// </summary>
        public static bool bDebugButton_HomeButtonForceTogglesStreamQuality = false;
        public static bool bDebugButton_HomeButtonChecksWifiViaVibration = false;
        public static bool bDebugButton_FavoriteButtonEmulatesSkip = false;
        public static bool bDebugButton_FavoriteButtonChecksLastSavedStreamQuality = false;
        public static StreamQualityType debugStreamQuality = StreamQualityType.LOW;

        /// <summary>
        /// Marked as a data contract so stream lists can be serialized together with the objects
        /// that hold them. pscorehi and pscorelow rank the streams in chooseStream, and
        /// triedAndFailed removes a stream from selection.
        /// </summary>
        [DataContract]
        public class RadioStream
        {
            public RadioStream() { }
            public RadioStream(string url, int pscorehi, int pscorelow)
            {
                this.url = url;
                this.pscorehi = pscorehi;
                this.pscorelow = pscorelow;
                this.triedAndFailed = false;
            }
            [DataMember]
            public string url;
            [DataMember]
            public int pscorehi;
            [DataMember]
            public int pscorelow;
            [DataMember]
            public bool triedAndFailed;
        }

        /// <summary>
        /// Returned by CanDo and CanDoStatic; the base CanDo always answers CANT.
        /// </summary>
        public enum CanDoResponse
        {
            CAN,
            CANT,
            NAG,
            CHECKING
        };

        public enum MiroviaAction
        {
            PLAYGENRE,
            PLAYPERSONAL,
            PLAYEXTRA,
            FAVORITE,
            RECENT,
            OPENMENU,
            OPENEXTRAMENU,
            UNDEFINED,
            GO_LISTEN_TO_PERSONAL_RADIO_INTRO
        };

        /// <summary>
        /// The StreamQuality setter stores only HIGH or LOW, so setting AUTO or WIFI has the same
        /// effect as LOW.
        /// </summary>
        public enum StreamQualityType
        {
            HIGH,
            LOW,
            AUTO,
            WIFI
        }

        /// <summary>
        /// Does nothing here; subclasses may override it.
        /// </summary>
        public virtual void setCobrandURL(string Cobrand)
        {
        }

        public BaseRadioApplication()
        {
            // Serves as the theme value until the dispatcher callback queued in
            // Application_Launching or Application_Activated replaces it.
            BaseRadioApplication.DarkThemeUI = true;
            // InitializeLoggers is marked Conditional("DEBUG"), so this call is only compiled into
            // DEBUG builds.
            InitializeLoggers();

            mGetLocationTimer = new DispatcherTimer();
            // Set up the timer to tick every 30 mins (min)
            mGetLocationTimer.Interval = new TimeSpan(0, 30, 0);
            mGetLocationTimer.Tick += new EventHandler(mGetLocationTimer_Tick);
            mGetLocationTimer.Start();
            Location = null;
        }

        public static BaseRadioLaunchDataController GetLaunchDataController()
        {
            // The launch data controller must exist before getLocation runs, because the watcher
            // callbacks use mLaunchController directly and never call this accessor.
            if (mLaunchController == null)
            {
                mLaunchController = getInstance().GetLaunchDataControllerImpl();
            }
            return mLaunchController;
        }
        public static BaseRadioSubscriptionController GetSubscriptionController()
        {
            if (mSubscriptionController == null)
            {
                mSubscriptionController = getInstance().GetSubscriptionControllerImpl();
            }
            return mSubscriptionController;
        }
        public static BaseSubscriptionInfoController GetSubscriptionInfoController()
        {
            if (mSubInfoController == null)
            {
                mSubInfoController = getInstance().GetSubscriptionInfoControllerImpl();
            }
            return mSubInfoController;
        }

        public static BasePlayerController getPlayerController()
        {
            if (mPlayerController == null)
            {
                mPlayerController = getInstance().GetPlayerControllerImpl();
            }
            return mPlayerController;
        }

        public abstract RadioMenuController getRecentlyPlayed_Controller_Impl();
        public abstract RadioMenuController getFavorites_Controller_Impl();

        /// <summary>
        /// Subclasses build the concrete controllers here; the static Get accessors call each
        /// factory at most once until the cached field is reset to null.
        /// </summary>
        protected abstract BasePlayerController GetPlayerControllerImpl();
        protected abstract BaseRadioSubscriptionController GetSubscriptionControllerImpl();
        protected abstract BaseSubscriptionInfoController GetSubscriptionInfoControllerImpl();
        protected abstract BaseRadioLaunchDataController GetLaunchDataControllerImpl();
        public abstract PivotController GetNewPivotController();
        public abstract SubscriptionAlert GetNewSubscriptionAlert(bool IsTrial = false);
        public abstract bool CanPlayPersonalRadio();

        private static PivotController mPivotController = null;
        /// <summary>
        /// Created lazily from the subclass. Dispose checks whether it was ever created to decide
        /// whether the favorites and recently played files are deleted, and then resets it to null.
        /// </summary>
        public static PivotController Pivot_Controller
        {
            get
            {
                if (mPivotController == null)
                {
                    mPivotController = getInstance().GetNewPivotController();
                }
                return mPivotController;
            }
            set
            {
                mPivotController = value;
            }
        }
        /// <summary>
        /// Asks the subclass on every access; no instance is cached at this level.
        /// </summary>
        public static RadioMenuController RecentlyPlayed_Controller
        {
            get
            {
                return getInstance().getRecentlyPlayed_Controller_Impl();
            }
        }
        public static RadioMenuController Favorites_Controller
        {
            get
            {
                return getInstance().getFavorites_Controller_Impl();
            }
        }

        public static RadioMenuItem GetFromRecentlyPlayed(string uri)
        {
            return RecentlyPlayed_Controller.FindUri(uri);
        }
        /// <summary>
        /// Adds an item to the front of the recently played list and saves the list. The duplicate
        /// is removed before trimming so that an entry already in the list does not count toward
        /// the maximum, and the item moves to the front instead of appearing twice.
        /// </summary>
        public static void AddToRecentlyPlayed(RadioMenuItem recentItem)
        {
            //Make some basic checks on the RadioMenuItem
            if (string.IsNullOrEmpty(recentItem.cover))
            {
                // An item without cover art gets the bundled default image, so the stored list
                // never holds an empty cover.
                recentItem.cover = "/Images/DefaultAlbumArt.png";
            }

            RecentlyPlayed_Controller.RemoveDuplicates(recentItem);
            // Removes entries from the back until RecentlyPlayedOverMax reports false, which
            // leaves room for the entry added next.
            while (RecentlyPlayed_Controller.RecentlyPlayedOverMax())
            {
                RecentlyPlayed_Controller.RemoveFromBack(true);
            }
            RecentlyPlayed_Controller.AddToFront(recentItem, true);
            RecentlyPlayed_Controller.Save(null);
        }
        public static void RemoveFromRecentlyPlayed(RadioMenuItem recentItem)
        {
            RecentlyPlayed_Controller.RemoveDuplicates(recentItem);
            RecentlyPlayed_Controller.Save(null);
        }

        /// <summary>
        /// Builds a non-folder menu item from the parts it is given and puts it at the front of the
        /// favorites. Unlike AddToRecentlyPlayed, no duplicates are removed first.
        /// </summary>
        public static void AddToFavorites(MiroviaAction action, string itemTitle, string itemURL, string itemFormat, string itemMetaURL, string itemContent, List<RadioStream> itemRadioStreams)
        {
            RadioMenuItem newfavorite = new RadioMenuItem { uri = itemURL, title = itemTitle, folder = false, formattype = itemFormat, action = action, metadataurl = itemMetaURL, contenttype = itemContent, radioStreams = itemRadioStreams };
            Favorites_Controller.AddToFront(newfavorite, true);
            Favorites_Controller.Save(null);
        }
        public static void RemoveFromFavorites(string itemTitle, string itemURL)
        {
            // Only uri, title and folder are set, so matching in RemoveDuplicates can depend on no
            // other field.
            RadioMenuItem favoriteItem = new RadioMenuItem { uri = itemURL, title = itemTitle, folder = false };
            Favorites_Controller.RemoveDuplicates(favoriteItem);
            Favorites_Controller.Save(null);
        }
        public static void RemoveFromFavorites(RadioMenuItem favoriteItem)
        {
            Favorites_Controller.RemoveDuplicates(favoriteItem);
            Favorites_Controller.Save(null);
        }

        /// <summary>
        /// Must run after RootFrame has been assigned. It also creates Properties and sets the
        /// platform URLs, which MyAppLaunchingOrActivating does again only when Properties is null.
        /// </summary>
        protected void Initialize_Radio_Application()
        {
            Properties = new PropertiesManager(Resources, IsolatedStorageSettings.ApplicationSettings);
            Platform.Platform.setURLs();

            // Replace the RootFrame with our Microsoft.Media enabled version
            RootFrame.Template = Application.Current.Resources["FrameWithMedia"] as ControlTemplate;
            // The template is applied at once so that its parts exist, but the named MediaElement
            // is looked up only in Loaded, once the frame is in the visual tree and its first
            // child can be reached.
            RootFrame.ApplyTemplate();
            // Need to Defer the actual MultiPageMediaElement lookup until after the RootFrame is loaded
            RootFrame.Loaded += (a, b) =>
            {
                FrameworkElement frameContent2 = VisualTreeHelper.GetChild(RootFrame, 0) as FrameworkElement;
                mMediaElement = frameContent2.FindName("MultiPageMediaElement") as MediaElement;
            };
            RootFrame.Obscured += new EventHandler<ObscuredEventArgs>(RootFrame_Obscured);
            RootFrame.Unobscured += new EventHandler(RootFrame_Unobscured);
            RootFrame.OrientationChanged += new EventHandler<OrientationChangedEventArgs>(RootFrame_OrientationChanged);
            RootFrame.Navigated += new NavigatedEventHandler(RootFrame_Navigated);
        }
        /// <summary>
        /// While the frame is obscured, NavigateBack refuses to go back.
        /// </summary>
        public static bool RootFrameIsObscured = false;
        protected void RootFrame_Unobscured(object sender, System.EventArgs e)
        {
            RootFrameIsObscured = false;
        }
        protected void RootFrame_Obscured(object sender, Microsoft.Phone.Controls.ObscuredEventArgs e)
        {
            RootFrameIsObscured = true;
        }
        /// <summary>
        /// Holds the URI of the last page navigated to; it is null before the first navigation.
        /// </summary>
        private string CurrentPage;
        protected void RootFrame_Navigated(object sender, NavigationEventArgs e)
        {
            // Despite its name, this holds the URI of the page just navigated to. The report pairs
            // the previous page with this one, and then the new URI becomes the current page.
            string fromPage = e.Uri.ToString();
            BaseReporter.reportNavigate(CurrentPage, fromPage);
            CurrentPage = fromPage;
        }
        /// <summary>
        /// Lets any open busy or alert popup lay itself out for the new orientation, and counts the
        /// rotation as activity for the player's dormancy timer.
        /// </summary>
        protected void RootFrame_OrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            if (IsBusyOpen())
            {
                getInstance().mBusyPopUp.InitOrientation();
            }

            if (IsPopupOpen())
            {
                getInstance().mPopUp.InitOrientation();
            }

            ResetDormancyTimer();
        }
        /// <summary>
        /// Marked Conditional("DEBUG"), so calls to it are only compiled into DEBUG builds; it runs
        /// the same teardown as Reset.
        /// </summary>
        [Conditional("DEBUG")]
        public void fakeTombstone()
        {
            BaseRadioApplication.Dispose();
        }
        /// <summary>
        /// Clears the whole settings store, but keeps the remaining trial time and records that the
        /// EULA need not be shown. TrialTimeLeft must be read before Clear runs, or it would be
        /// lost.
        /// </summary>
        private static void Dispose()
        {
            if (mPlayerController != null)
            {
                mPlayerController.Stop();
            }
            mMenuItemListDictionary = null;

            int trialTimeLeft = 0;

            if (PropertiesManager.ContainsProperty("TrialTimeLeft"))
            {
                string tmp = PropertiesManager.GetProperty("TrialTimeLeft") as string;

                if (tmp != null)
                {
                    // Int32.Parse throws a FormatException if the stored string is not a whole
                    // number; nothing here catches it.
                    trialTimeLeft = Int32.Parse(tmp);                
                }
            }

            getInstance().Properties.Clear();
            PropertiesManager.SetProperty(DONTSHOWEULA, true);
            PropertiesManager.SetProperty("TrialTimeLeft", trialTimeLeft);
            // Leaving Properties null makes the next MyAppLaunchingOrActivating build a new
            // PropertiesManager.
            getInstance().Properties = null;

            if (mPivotController != null)
            {
                // The files are deleted only if the pivot controller was ever created, since
                // otherwise the flag below is what decides it.
                Favorites_Controller.DeleteFile();
                RecentlyPlayed_Controller.DeleteFile();
            }
            mPivotController = null;

            mPlayerController = null;
        }
        /// <summary>
        /// Marked Conditional("DEBUG"). It deletes every isolated storage file whose name starts
        /// with "DEBUG" and skips any single file whose deletion throws IsolatedStorageException.
        /// </summary>
        [Conditional("DEBUG")]
        private static void CleanUpDebugFiles()
        {
            IsolatedStorageFile iso = IsolatedStorageFile.GetUserStoreForApplication();
            string[] ss = iso.GetFileNames();
            foreach (string s in ss)
            {
                if (s.StartsWith("DEBUG"))
                {
                    try
                    {
                        iso.DeleteFile(s);
                    }
                    catch (IsolatedStorageException) { ;}
                }
            }
        }
        /// <summary>
        /// Shared start-up path for launch and activation. It restores the menu history from
        /// tombstone state, rebuilds the settings store if needed, derives the lock-screen and
        /// stream-quality settings from stored keys, then restores reports and marks the app as
        /// active.
        /// </summary>
        public virtual void MyAppLaunchingOrActivating()
        {
            Platform.Platform.UpdateNetworkTypeAsync();

            // Don't save this state, because it'll be reset.
            BaseRadioApplication.BusyTransparentBackground = false;

            if (mMenuItemListDictionary == null)
            {
                // Falls back to null when the key is missing, which is the case on a fresh launch;
                // the check below then replaces it with an empty dictionary.
                mMenuItemListDictionary = TryGetValue(PhoneApplicationService.Current.State, MENULISTHISTORY_KEY, default(Dictionary<string, List<RadioMenuItem>>));
                if (mMenuItemListDictionary == null)
                {
                    mMenuItemListDictionary = new Dictionary<string, List<RadioMenuItem>>();
                }
            }

            if (Properties == null)
            {
                Properties = new PropertiesManager(Resources, IsolatedStorageSettings.ApplicationSettings);
                Platform.Platform.setURLs();
            }

            // The value is stored as a bool string, and a missing key or a value that fails to
            // parse both give true. Assigning the property also writes the key back and sets the
            // idle detection mode.
            if (Properties.Contains(UNDERLOCKSCREEN_KEY))
            {
                try
                {
                    string StringProp = Properties[UNDERLOCKSCREEN_KEY] as string;
                    bool UnderLockScreenProp = Boolean.Parse(StringProp);
                    BaseRadioApplication.PlayUnderLockScreen = UnderLockScreenProp;
                }
                catch (System.Exception)
                {
                    BaseRadioApplication.PlayUnderLockScreen = true;
                }
            }
            else
            {
                BaseRadioApplication.PlayUnderLockScreen = true;
            }
            
            // Only the presence of the key matters: present gives HIGH and absent gives LOW, which
            // matches what the StreamQuality setter writes and removes.
            if (Properties.Contains(BaseRadioApplication.STREAMQUALITYHIGH_KEY))
            {
                _StreamQuality = BaseRadioApplication.StreamQualityType.HIGH;
            }
            else
            {
                _StreamQuality = BaseRadioApplication.StreamQualityType.LOW;
            }
            
            // If we are not the launching app
            if (!IsLaunching)
            {
                BaseRadioApplication.GetLaunchDataController().Activate();
            }

            BaseReporter.restoreReports(BaseReporter.getReportNames());

            // Now mIsDeactived is false
            mIsDeactivated = false;
        }

        /// <summary>
        /// Sets the deactivated flag first, then flushes reports, saves the menu history into
        /// tombstone state and saves the settings. Finally it deactivates the player and drops it,
        /// so it is recreated on the next access.
        /// </summary>
        private void MyAppClosingOrDeActivating()
        {
            // Immediately stop
            mIsDeactivated = true;

            BaseReporter.flushReports();

            // Save the state
            PhoneApplicationService.Current.State[MENULISTHISTORY_KEY] = BaseRadioApplication.mMenuItemListDictionary;

            if (Properties != null)
            {
                Properties.Save();
            }

            if (mPlayerController != null)
            {
                mPlayerController.Deactivate();
                mPlayerController = null;
            }
        }
        private void mXNAUpdateTimer_Tick(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Throws a NullReferenceException if the timer has not been created.
        /// </summary>
        private void deleteXNAUpdateTimer()
        {
            mXNAUpdateTimer.Stop();
            mXNAUpdateTimer = null;
        }
        /// <summary>
        /// Sets IsLaunching before the shared start-up path runs, so the launch controller's
        /// Activate is skipped on a fresh launch.
        /// </summary>
        protected void Application_Launching(object sender, LaunchingEventArgs e)
        {
            Logger.Log.Logger.Log("[Lifetime]Launching");

            IsLaunching = true;
            MyAppLaunchingOrActivating();

            Microsoft.Phone.Controls.TiltEffect.SetIsTiltEnabled(RootFrame, true);

            // The theme resource is read later through the dispatcher, so DarkThemeUI keeps its
            // constructor value of true until this callback has run.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                DarkThemeUI = (Visibility)(System.Windows.Application.Current.Resources["PhoneDarkThemeVisibility"]) == Visibility.Visible;
            });
        }

        // OnApplicationActivating
        protected void Application_Activated(object sender, ActivatedEventArgs e)
        {
            Logger.Log.Logger.Log("[Lifetime]Activated");
            IsLaunching = false;
            MyAppLaunchingOrActivating();
            // Making sure
            mIsDeactivated = false;

            // Reads values that Application_Deactivated stored as bools; the indexer and unboxing
            // casts need both keys to be present in the restored state.
            Microsoft.Phone.Controls.TiltEffect.SetIsTiltEnabled(RootFrame, (bool)PhoneApplicationService.Current.State["tilt"]);
            Host.Settings.EnableCacheVisualization = (bool)PhoneApplicationService.Current.State["redraw"];
            // Both debug settings are restored from the "redraw" entry, which
            // Application_Deactivated fills from EnableCacheVisualization only.
            Host.Settings.EnableRedrawRegions = (bool)PhoneApplicationService.Current.State["redraw"];

            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                DarkThemeUI = (Visibility)(System.Windows.Application.Current.Resources["PhoneDarkThemeVisibility"]) == Visibility.Visible;
            });
        }
        // OnApplicationSleeping
        protected void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
            // Runs the shared save path first and then records the tilt and redraw settings, which
            // Application_Activated reads back.
            MyAppClosingOrDeActivating();

            mIsDeactivated = true;
            Logger.Log.Logger.Log("[Lifetime]DeActivate");

            PhoneApplicationService.Current.State["tilt"] = Microsoft.Phone.Controls.TiltEffect.GetIsTiltEnabled(RootFrame);
            PhoneApplicationService.Current.State["redraw"] = Host.Settings.EnableCacheVisualization;
        }

        // OnApplicationClosing
        protected void Application_Closing(object sender, ClosingEventArgs e)
        {
            Logger.Log.Logger.Log("[Lifetime]Closing");
            MyAppClosingOrDeActivating();

            // Clean up if user missed the nag or declined the EULA.
            if (PropertiesManager.ContainsProperty(BaseRadioApplication.DECLINEDDATA))
            {
                PropertiesManager.RemoveProperty(BaseRadioApplication.DECLINEDDATA);
                PropertiesManager.RemoveProperty(BaseRadioApplication.DONTSHOWDATAWARNING);
                PropertiesManager.RemoveProperty(BaseRadioApplication.UNDERLOCKSCREEN_KEY);
            }
        }

        void mGetLocationTimer_Tick(object sender, EventArgs e)
        {
            getLocation();
        }

        /// <summary>
        /// Starts the watcher and waits up to 5 seconds for it to start, without suppressing the
        /// permission prompt. On the first position the watcher stops, the launch controller is
        /// told the location step is done, Location is set and the local node is refreshed. A
        /// Disabled or Ready status, or a failed start, also reports completion, so
        /// InitialLocationComplete can be called more than once for one attempt.
        /// </summary>
        public static void getLocation()
        {
            if (mWatcher == null)
            {
                mWatcher = new GeoCoordinateWatcher(GeoPositionAccuracy.Default);
                // Sets the distance moved, in meters, that triggers a new PositionChanged event.
                mWatcher.MovementThreshold = 1500;
                mWatcher.PositionChanged += (sender, e) =>
                {
                    double lat = System.Convert.ToDouble(e.Position.Location.Latitude);
                    double lon = System.Convert.ToDouble(e.Position.Location.Longitude);
                    mWatcher.Stop();

                    mLaunchController.InitialLocationComplete();

                    Location = new double[] { lat, lon };

                    RadioPivotPage.UpdateLocalNode();
                };
                mWatcher.StatusChanged += (sender, e) =>
                {
                    switch (e.Status)
                    {
                        case GeoPositionStatus.Disabled:
                            mWatcher.Stop();
                            mLaunchController.InitialLocationComplete();
                            break;
                        case GeoPositionStatus.Ready:
                            mWatcher.Stop();
                            mLaunchController.InitialLocationComplete();
                            break;
                        default:
                            break;
                    }
                };
            }

            if (!mWatcher.TryStart(false, TimeSpan.FromSeconds(5)))
            {
                mLaunchController.InitialLocationComplete();
            }
        }

        /// <summary>
        /// The getter reflects the live idle detection mode, not the stored key: Disabled means
        /// playback continues under the lock screen.
        /// </summary>
        public static bool PlayUnderLockScreen
        {
            get
            {
                if (PhoneApplicationService.Current.ApplicationIdleDetectionMode == IdleDetectionMode.Disabled)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            // The phone does not allow idle detection to be switched back to Enabled once it has
            // been disabled in a running app, and the exception this raises lands in the catch.
            // There the busy popup is hidden and a reset message is shown. In the false branch the
            // setting is written before the mode change, so it is stored even when the change
            // throws.
            set
            {
                try
                {
                    if (value)
                    {
                        PhoneApplicationService.Current.ApplicationIdleDetectionMode = IdleDetectionMode.Disabled;
                        Platform.PropertiesManager.SetProperty(UNDERLOCKSCREEN_KEY, bool.TrueString);
                    }
                    else
                    {
                        Platform.PropertiesManager.SetProperty(UNDERLOCKSCREEN_KEY, bool.FalseString);
                        PhoneApplicationService.Current.ApplicationIdleDetectionMode = IdleDetectionMode.Enabled;
                    }
                }
                catch (Exception)
                {
                    BaseRadioApplication.HideBusy();
                    MessageBox.Show(Application.Current.Resources["ResetSettingText"] as string);
                }
            }
        }

        /// <summary>
        /// The setting is true exactly when the key exists; turning it off removes the key and does
        /// not store false.
        /// </summary>
        public static bool AutoLyricsDisplay
        {
            get { return Platform.PropertiesManager.ContainsProperty(AUTOLYRICSDISPLAY_KEY); }
            set
            {
                if (value)
                {
                    PropertiesManager.SetProperty(AUTOLYRICSDISPLAY_KEY, bool.TrueString);
                }
                else
                {
                    PropertiesManager.RemoveProperty(AUTOLYRICSDISPLAY_KEY);
                }
            }
        }

        /// <summary>
        /// Loaded from the stored key in MyAppLaunchingOrActivating; the setter keeps the field and
        /// the key in step.
        /// </summary>
        public static StreamQualityType _StreamQuality = StreamQualityType.LOW;
        public static StreamQualityType StreamQuality
        {
            get { return _StreamQuality; }
            set
            {
                StreamQualityType toStreamQuality = value;

                if (toStreamQuality == StreamQualityType.HIGH)
                {
                    PropertiesManager.SetProperty(BaseRadioApplication.STREAMQUALITYHIGH_KEY, bool.TrueString);
                    _StreamQuality = StreamQualityType.HIGH;
                }
                else
                {
                    PropertiesManager.RemoveProperty(BaseRadioApplication.STREAMQUALITYHIGH_KEY);
                    _StreamQuality = StreamQualityType.LOW;
                }
                
            }
        }


        /// <summary>
        /// Answers whether high-quality streams should be used. A saved quality of LOW always gives
        /// false. Otherwise the answer follows Wi-Fi: for example, HIGH on a cellular connection
        /// gives false, and HIGH on Wi-Fi gives true. When the debug flag is set, it answers from
        /// debugStreamQuality alone.
        /// </summary>
        public static bool UseHighQualityAudio
        {
            get
            {
                if (bDebugButton_HomeButtonForceTogglesStreamQuality)
                {
                    Logger.Log.Logger.Log("DEBUGGING ON.  StreamQuality=>" + debugStreamQuality);
                    return (debugStreamQuality == StreamQualityType.HIGH);
                }

                if (BaseRadioApplication.StreamQuality.Equals(StreamQualityType.LOW))
                {
                    Logger.Log.Logger.Log("get StreamQuality: LOW (Wifi=" + Platform.Platform.IsWifi + ")");
                    return false;
                }

                StreamQualityType s = ((Platform.Platform.IsWifi) ? StreamQualityType.HIGH : StreamQualityType.LOW);
                Logger.Log.Logger.Log("UseHighQualityAudio StreamQuality: " + s + " (Wifi=" + Platform.Platform.IsWifi + ")");
                return (s == StreamQualityType.HIGH);
            }
        }

        /// <summary>
        /// Returns false, rather than throwing, when the application instance or the popup is
        /// missing.
        /// </summary>
        public static bool IsBusyOpen()
        {
            BaseRadioApplication app = BaseRadioApplication.getInstance();
            if (app != null && app.mBusyPopUp != null && app.mBusyPopUp.IsOpen)
            {
                return true;
            }
            return false;
        }

        public static bool IsPopupOpen()
        {
            BaseRadioApplication app = BaseRadioApplication.getInstance();
            if (app != null && app.mPopUp != null && app.mPopUp.IsOpen)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Used as the OK handler of error alerts: it hides the alert and, if the error asked for
        /// it, goes back one page.
        /// </summary>
        public void closeErrorHandler(object sender, RoutedEventArgs args)
        {
            BaseRadioApplication.HideAlert();

            if (mErrorIsGoBack)
            {
                BaseRadioApplication.NavigateBack();
                mErrorIsGoBack = false;
            }
        }

        /// <summary>
        /// When a debugger is attached, it breaks and leaves Handled false. Otherwise it shows the
        /// message with an OK button, reports the method found in frame 1 of the exception's stack
        /// trace, and marks the exception handled so the app keeps running.
        /// </summary>
        protected void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            Exception Ex = ((Exception)e.ExceptionObject);
            if (Debugger.IsAttached)
            {
                // An unhandled exception has occurred
                Debugger.Break();
                return;
            }
            if (Ex != null)
            {
                BaseRadioApplication.DisplayAlert(
                    new Alert(Ex.Message)
                    {
                        LeftButtonHandler = closeErrorHandler,
                        LeftButtonText = "OK"
                    });
                StackFrame sf = new StackTrace(Ex).GetFrame(1);
                BaseReporter.reportError("winmo", Ex.Message, sf.GetMethod().DeclaringType.Name, sf.GetMethod().Name);
                e.Handled = true;
                return;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Shows a single-button alert saying the station is gone; fromFavorites appends a request
        /// to remove it from favorites. OK closes the alert through closeErrorHandler.
        /// </summary>
        public static void Display_ClearChannelRemoved(bool fromFavorites = false)
        {
            Alert alert = new Alert();

            alert.LeftButtonText = "OK";
            alert.LeftButtonHandler = new RoutedEventHandler(BaseRadioApplication.getInstance().closeErrorHandler);
            alert.RightButtonText = null;
            alert.RightButtonHandler = null;
            alert.Message = "This station is no longer available.";

            if (fromFavorites) {
                alert.Message += " Please remove this from your Favorite list.";
            }

            alert.Title = "Station no longer available";

            BaseRadioApplication.DisplayAlert(alert);
        }

        /// <summary>
        /// A null message is shown as "Error" but reported as null. The go-back flag is set at once
        /// while the alert is queued on the dispatcher, so the alert can be called from a
        /// background thread, and the report is sent before the alert appears.
        /// </summary>
        public static void DisplayError(string Message, bool GoBack, string ClassName, string MethodName, string title = null)
        {
            Alert errorAlert = null;
            if (Message != null)
            {
                errorAlert = new Alert(Message);
            }
            else
            {
                errorAlert = new Alert("Error");
            }
            errorAlert.LeftButtonHandler = new RoutedEventHandler(BaseRadioApplication.getInstance().closeErrorHandler);
            errorAlert.LeftButtonText = "OK";
            if (!string.IsNullOrEmpty(title))
            {
                errorAlert.Title = title;
            }
            mErrorIsGoBack = GoBack;
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                BaseRadioApplication.DisplayAlert(errorAlert);
            });
            BaseReporter.reportError("winmo", Message, ClassName, MethodName);
        }

        /// <summary>
        /// MiroviaAudioItem, or a content type of "forceMediaElement", plays directly on the
        /// MediaElement. IcecastAudioItem goes through the stream-source handler as MP3. Any other
        /// item, or a missing MediaElement, gives null. contenttype is only read for items that are
        /// not MiroviaAudioItem, and it must not be null then.
        /// </summary>
        public static IMediaHandler getMediaHandler(AudioItem itemtohandle)
        {
            // A new handler is built on each call. The MiroviaAudioItem test comes first, so
            // contenttype is not read for those items.
            if (null != mMediaElement)
            {
                if (itemtohandle is MiroviaAudioItem || itemtohandle.contenttype.Equals("forceMediaElement"))
                {
                    SilverlightMediaHandler sh = new SilverlightMediaHandler(mMediaElement);
                    return sh;
                }
                else if (itemtohandle is IcecastAudioItem)
                {
                    return new SilverlightMediaStreamSourceHandler(mMediaElement, SilverlightMediaStreamSourceHandler.AudioCodec.MP3);
                }
            }
            return null;
        }

        public abstract bool OpenPlayerPage(MiroviaAction action = MiroviaAction.PLAYGENRE, string urlParam = null, string stationParam = null, string formattypeParam = null, string metadataurlParam = null, string contenttypeParam = null, List<RadioStream> radioStreams = null);
        public abstract void OpenStationListPage(MiroviaAction action, string title, string url);
        public abstract void MenuListInheritAction(ItemCollection menuList, MiroviaAction parentMenuAction);

        /// <summary>
        /// The cast is to the frame type RootFrame already has, so navigation uses the root frame
        /// directly.
        /// </summary>
        public static void DisplayPage(Uri aUri)
        {
            ((PhoneApplicationFrame)BaseRadioApplication.getInstance().RootFrame).Navigate(aUri);
        }
        /// <summary>
        /// Matching is exact and case-sensitive. Any other string, including
        /// GO_LISTEN_TO_PERSONAL_RADIO_INTRO and null, maps to UNDEFINED.
        /// </summary>
        public static MiroviaAction ActionFromString(string actionName)
        {
            switch (actionName)
            {
                case "PLAYGENRE":
                    return MiroviaAction.PLAYGENRE;
                case "PLAYPERSONAL":
                    return MiroviaAction.PLAYPERSONAL;
                case "PLAYEXTRA":
                    return MiroviaAction.PLAYEXTRA;
                case "FAVORITE":
                    return MiroviaAction.FAVORITE;
                case "RECENT":
                    return MiroviaAction.RECENT;
                case "OPENMENU":
                    return MiroviaAction.OPENMENU;
                case "OPENEXTRAMENU":
                    return MiroviaAction.OPENEXTRAMENU;
                case "UNDEFINED":
                default:
                    return MiroviaAction.UNDEFINED;
            }
        }
        /// <summary>
        /// Replaces each UTF-16 code unit above 127 with a decimal character reference and copies
        /// the rest unchanged; for example, "café" becomes "caf&amp;#233;". A null argument throws
        /// on ToCharArray.
        /// </summary>
        public static string ConvertExtendedASCII(string HTML)
        {
            string rtnstring = "";
            char[] stringarray = HTML.ToCharArray();
            foreach (char s in stringarray)
            {
                if (Convert.ToInt32(s) > 127)
                {
                    rtnstring += "&#" + Convert.ToInt32(s) + ";";
                }
                else
                {
                    rtnstring += s;
                }
            }
            return rtnstring;
        }

        /// <summary>
        /// Both values are URL-encoded into the query string of the shared text page, so characters
        /// such as "&amp;" in the content cannot split the parameters.
        /// </summary>
        public static void DisplayTextPage(string title, string content)
        {
            string s = string.Format("/BaseRadioControllers;component/Pages/TextPage.xaml?title={0}&content={1}"
                , System.Net.HttpUtility.UrlEncode(title)
                , System.Net.HttpUtility.UrlEncode(content));
            if (s != null)
            {
                DisplayPage(new Uri(s, UriKind.Relative));
            }
            else
            {
                throw new NullReferenceException();
            }
        }


        /// <summary>
        /// Keys in the settings store. For the lock-screen, lyrics and quality keys, the stored
        /// value or the key's presence is the setting.
        /// </summary>
        public const string UNDERLOCKSCREEN_KEY = "mirovia.radio.app.underlockscreen";
        public const string AUTOLYRICSDISPLAY_KEY = "mirovia.radio.app.autolyrics";
        public const string STREAMQUALITYHIGH_KEY = "mirovia.radio.app.streamqualityhigh";
        public const string DONTSHOWDATAWARNING = "DONTSHOWDATAWARNING";
        public const string DONTSHOWEULA = "DONTSHOWEULA";
        public const string DONTSHOWPERSONALRADIO = "DONTSHOWPERSONALRADIO";
        public const string DECLINEDDATA = "DATAWARNINGUNAVAILABLE";

        // Only for visible alert messages to user
        public static PopUp DisplayAlert(Alert aAlert)
        {
            BaseRadioApplication.BusyTransparentBackground = false;

            BaseRadioApplication app = BaseRadioApplication.getInstance();
            if (app != null && aAlert != null)
            {
                HideBusy();
                if (app.mPopUp != null)
                {
                    app.mPopUp.IsOpen = false;
                    app.mPopUp = null;
                }
                app.mPopUp = new PopUp();
                app.mPopUp.setAlert(aAlert);
                app.mPopUp.IsOpen = true;
                return app.mPopUp;
            }
            throw new NullReferenceException();
        }
        public static void HideAlert()
        {
            // Only closes the popup and keeps the reference, so IsPopupOpen returns false
            // afterwards while mPopUp stays set until the next DisplayAlert.
            BaseRadioApplication app = BaseRadioApplication.getInstance();
            if (app != null && app.mPopUp != null)
            {
                app.mPopUp.IsOpen = false;
            }
        }
        public static void CloseAlert(object sender, RoutedEventArgs args)
        {
            HideBusy();
            HideAlert();
        }

        /// <summary>
        /// Does nothing until the player controller exists.
        /// </summary>
        public static void ResetDormancyTimer()
        {
            if (mPlayerController != null)
            {
                mPlayerController.resetDormancyDispatcherTimer();
            }
        }

        /// <summary>
        /// Reset to false by DisplayAlert, HideBusy and MyAppLaunchingOrActivating, so it only
        /// applies to the busy popup shown just after it is set.
        /// </summary>
        public static bool BusyTransparentBackground { get; set; }
        public static void DisplayBusy(bool transparentBackground)
        {
            BaseRadioApplication.BusyTransparentBackground = transparentBackground;
            DisplayBusy();
        }
        /// <summary>
        /// Shows at most one busy popup; a second call while one is open only logs. It throws when
        /// there is no application instance.
        /// </summary>
        public static void DisplayBusy()
        {
            BaseRadioApplication app = BaseRadioApplication.getInstance();
            if (app != null && app.mBusyPopUp == null)
            {
                app.mBusyPopUp = new BusyPopupControl();
                app.mBusyPopUp.IsOpen = true;
            }
            else if (app == null)
            {
                throw new NullReferenceException();
            }
            else
            {
                Logger.Log.Logger.Log("Trying to display busy popup when its already visible");
            }
        }
        /// <summary>
        /// Drops the popup reference so the next DisplayBusy creates a new one, and clears the
        /// transparent-background choice.
        /// </summary>
        public static void HideBusy()
        {
            BaseRadioApplication app = BaseRadioApplication.getInstance();
            if (app != null && app.mBusyPopUp != null)
            {
                app.mBusyPopUp.IsOpen = false;
                app.mBusyPopUp = null;
            }
            BaseRadioApplication.BusyTransparentBackground = false;
        }

        protected BusyPopupControl mBusyPopUp;
        protected PopUp mPopUp;

        // Edits the appBar playButton to display the correct symbol based on the current PlayerState
        public static void SetPlayButtonIcon(ApplicationBarIconButton playButton)
        {
            // Buffering, playing and transition states all count as playing, so the button offers
            // Stop. Only that branch enables the button; the Play branch leaves IsEnabled as it
            // was.
            BasePlayerController.PlayerStates state = BaseRadioApplication.getPlayerController().PlayerState;
            if (state == BasePlayerController.PlayerStates.BUFFERING || state == BasePlayerController.PlayerStates.PLAY || state == BasePlayerController.PlayerStates.TRANSITION)
            {
                playButton.IconUri = new Uri("Images/appbar.stop.png", UriKind.Relative);
                playButton.Text = "Stop";
                playButton.IsEnabled = true;
            }
            else
            {
                playButton.IconUri = new Uri("Images/appbar.play.png", UriKind.Relative);
                playButton.Text = "Play";
            }
        }

        public static void SetApplicationBarBackground(ApplicationBar appBar)
        {
            if (BaseRadioApplication.DarkThemeUI)
            {
                // Opaque dark grey for the dark theme, and opaque light grey below for the light
                // theme.
                appBar.BackgroundColor = Color.FromArgb(255, 32, 32, 32);
            }
            else
            {
                appBar.BackgroundColor = Color.FromArgb(255, 224, 224, 224);
            }
        }

        /// <summary>
        /// Sets the flag that hides the frame and takes the first step back. NavigateHome then lets
        /// each page keep going back while the flag is set.
        /// </summary>
        public static void BackToHome()
        {
            BaseRadioApplication.GoHome = true;
            BaseRadioApplication.NavigateBack();
        }
        public static bool NavigateHome()
        {
            if (BaseRadioApplication.GoHome)
            {
                BaseRadioApplication.NavigateBack();
                return true;
            }
            return false;
        }
        /// <summary>
        /// Refuses while the frame is obscured or when there is no back entry, and returns whether
        /// it went back. The busy popup is hidden only when navigation actually happens.
        /// </summary>
        public static bool NavigateBack()
        {
            PhoneApplicationFrame mRootFrame = BaseRadioApplication.getInstance().RootFrame;
            if (!RootFrameIsObscured && ((Frame)mRootFrame).CanGoBack)
            {
                HideBusy();
                ((Frame)mRootFrame).GoBack();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Recursive method that sets the given opacity on all unselected ListBoxItems,
        /// and hides or shows the selected ones depending on hideSelected.
        /// </summary>
        public static void DimUnselectedListBoxItems(DependencyObject element, bool hideSelected = true, double unselectedOpacity = 0.5)
        {
            // Visits this element and then all its visual descendants, so every ListBoxItem below
            // the root is restyled, including nested lists.
            ListBoxItem listBoxItem = element as ListBoxItem;
            if (null != listBoxItem)
            {
                if (listBoxItem.IsSelected)
                {
                    listBoxItem.Opacity = (hideSelected) ? 0 : 1;
                }
                else
                {
                    listBoxItem.Opacity = unselectedOpacity;
                }
            }

            // Call this method recursively for each child in the element that is passed in
            int childrenCount = VisualTreeHelper.GetChildrenCount(element);
            for (int i = 0; i < childrenCount; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(element, i);
                DimUnselectedListBoxItems(child, hideSelected, unselectedOpacity);
            }
        }
        /// <summary>
        /// Searches depth-first and stops at the first TextBlock found. It writes that block's
        /// top-left corner, in root visual coordinates, into textPosition and returns true; if none
        /// is found, textPosition is left unchanged and it returns false.
        /// </summary>
        public static bool GetTextBlockPosition(DependencyObject element, ref Point textPosition)
        {
            TextBlock textBlock = element as TextBlock;
            if (null != textBlock)
            {
                GeneralTransform textBlockGeneralTransform = textBlock.TransformToVisual(Application.Current.RootVisual);
                textPosition = textBlockGeneralTransform.Transform(new Point(0, 0));
                return true;
            }

            // Call this method recursively for each child in the element that is passed in
            int childrenCount = VisualTreeHelper.GetChildrenCount(element);
            for (int i = 0; i < childrenCount; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(element, i);
                if (GetTextBlockPosition(child, ref textPosition))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Depth-first search that returns the first selected ListBoxItem, checking an element
        /// before its children; null if none is found.
        /// </summary>
        public static ListBoxItem GetSelectedItem(DependencyObject element)
        {
            ListBoxItem listBoxItem = element as ListBoxItem;
            if (null != listBoxItem)
            {
                if (listBoxItem.IsSelected)
                {
                    return listBoxItem;
                }
            }

            // Call this method recursively for each child in the element that is passed in
            int childrenCount = VisualTreeHelper.GetChildrenCount(element);
            for (int i = 0; i < childrenCount; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(element, i);
                ListBoxItem childReturn = GetSelectedItem(child);
                if (null != childReturn)
                {
                    return childReturn;
                }
            }
            return null;
        }
        /// <summary>
        /// Recursive method that resets the opacity of all ListBoxItems in a ListBox to 100%
        /// </summary>
        public static void ResetListBoxItemOpacity (DependencyObject element)
        {
            ListBoxItem listBoxItem = element as ListBoxItem;
            if (null != listBoxItem)
            {
                listBoxItem.Opacity = 1;
            }

            // Call this method recursively for each child in the element that is passed in
            int childrenCount = VisualTreeHelper.GetChildrenCount(element);
            for (int i = 0; i < childrenCount; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(element, i);
                ResetListBoxItemOpacity(child);
            }
        }
        /// <summary>
        /// ContainerFromItem returns null when no container has been generated for the selected
        /// item, so callers must still check for null.
        /// </summary>
        public static ListBoxItem GetSelectedListBoxItem(ListBox listbox)
        {
            if (listbox.SelectedIndex == -1 || listbox.SelectedItem == null)
            {
                return null;
            }
            return (ListBoxItem)listbox.ItemContainerGenerator.ContainerFromItem(listbox.SelectedItem);
        }

        public static void SetPlaneProjectionRotationX(UIElement obj, double angle = 0)
        {
            // Replaces any projection already set on the element with a new one rotated by the
            // angle, in degrees, about the X axis.
            PlaneProjection XRotate = new PlaneProjection();
            obj.Projection = XRotate;
            XRotate.RotationX = angle;
        }

        /// <summary>
        /// Each of the three landscape values counts; every other orientation, portrait included,
        /// gives false.
        /// </summary>
        public static bool IsLandscapeOrientation
        {
            get
            {
                PageOrientation orientation = ((BaseRadioApplication)BaseRadioApplication.getInstance()).RootFrame.Orientation;
                switch (orientation)
                {
                    case PageOrientation.Landscape:
                    case PageOrientation.LandscapeLeft:
                    case PageOrientation.LandscapeRight:
                        return true;
                    default:
                        return false;
                }
            }
            private set { ;}
        }

        /// <summary>
        /// Checks each child before descending into it and returns the first match in that order;
        /// null if there is none.
        /// </summary>
        public static childItem FindVisualChild<childItem>(DependencyObject obj)
            where childItem : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is childItem)
                {
                    return (childItem)child;
                }
                childItem childOfChild = FindVisualChild<childItem>(child);
                if (null != childOfChild)
                {
                    return childOfChild;
                }
            }
                
            return null;
        }

        public static TValue TryGetValue<TValue>(IDictionary<string, object> state, string key, TValue defaultValue)
        {
            // The cast throws InvalidCastException if the stored value has a different type; the
            // default is used only when the key is absent.
            return state.ContainsKey(key) ? (TValue)state[key] : defaultValue;
        }

        /// <summary>
        /// Public entry point to the teardown in Dispose.
        /// </summary>
        public static void Reset()
        {
            Dispose();
        }

        public static BaseRadioApplication getInstance()
        {
            return ((BaseRadioApplication)Application.Current);
        }

        public static string AppName
        {
            get { return "CARRIER_RADIO"; }
        }

        /// <summary>
        /// Marked Conditional("DEBUG"). It registers one console logger per instance and creates a
        /// page logger on each call.
        /// </summary>
        [Conditional("DEBUG")]
        private void InitializeLoggers()
        {
            if (cl == null)
            {
                cl = new ConsoleLogger();
                cl.Register();
            }

            pagelogger = new PageLogger();
        }

        private ConsoleLogger cl;
        private PageLogger pagelogger;

        protected Platform.PropertiesManager Properties;
        /// <summary>
        /// Sets the root visual on the first navigation and then unsubscribes itself, so it runs
        /// once.
        /// </summary>
        protected void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // Ensure we don't initialize again
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }

        /// <summary>
        /// Breaks into an attached debugger; otherwise the failure is left as it is.
        /// </summary>
        protected void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                // A navigation has failed; break into the debugger
                Debugger.Break();
            }
        }

        #region Phone application initialization

        protected bool phoneApplicationInitialized = false;
        #endregion

        protected virtual CanDoResponse CanDo(MiroviaAction action)
        {
            return CanDoResponse.CANT;
        }

        /// <summary>
        /// Returns CANT when there is no application instance, and otherwise asks the instance's
        /// CanDo.
        /// </summary>
        public static CanDoResponse CanDoStatic(MiroviaAction action)
        {
            BaseRadioApplication bra = BaseRadioApplication.getInstance();
            if (bra != null)
            {
                return bra.CanDo(action);
            }
            return CanDoResponse.CANT;
        }

        /// <summary>
        /// Completion callback for BeginGetResponse, with a PlayerInfo as the async state. It may
        /// run off the UI thread, which is why its work on the popups, the player and the pages is
        /// queued on the dispatcher.
        /// </summary>
        public static void CheckContentType(IAsyncResult result)
        {
            // Matches the PlayerInfo passed as state to BeginGetResponse.
            BaseRadioApplication.PlayerInfo pi = (BaseRadioApplication.PlayerInfo)result.AsyncState;
            HttpWebResponse response = null;
            try
            {
                response = (HttpWebResponse)pi.request.EndGetResponse(result);
            }
            catch (WebException)
            {
                System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() => BaseRadioApplication.HideBusy());
                // Frame 0 is this method itself, so the error report names CheckContentType.
                StackFrame sf = new StackTrace().GetFrame(0);
                System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    BaseRadioApplication.DisplayError(PropertiesManager.GetProperty("StationNotAvailable") as string, true, sf.GetMethod().DeclaringType.Name, sf.GetMethod().Name);
                });

                // Undoes the state change made when playback was requested: the player goes back
                // to its previous state if one was recorded, and that record is then cleared and
                // the metadata restored.
                System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    if (BaseRadioApplication.PC.PreviousPlayerState != BasePlayerController.PlayerStates.NONE)
                    {
                        BaseRadioApplication.PC.PlayerState = BaseRadioApplication.PC.PreviousPlayerState;
                    }
                    BaseRadioApplication.PC.PreviousPlayerState = BasePlayerController.PlayerStates.NONE;
                    BaseRadioApplication.PC.RestoreMetaData();
                });

                return;
            }
            string contentType = null;
            try
            {
                // Tries three header spellings in turn. If all are missing, or the headers cannot
                // be read, the player opens with "forceStream" instead of a content type.
                contentType = response.Headers["content-type"];
                if (contentType == null)
                {
                    contentType = response.Headers["Content_Type"];
                }
                if (contentType == null)
                {
                    contentType = response.Headers["CONTENT_TYPE"];
                }
            }
            catch (NullReferenceException)
            {
            }

            if (contentType == null)
            {
                System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    BaseRadioApplication.HideBusy();
                    PlayerPage.OpenPlayerPage(pi.action, pi.uri, pi.title, pi.formattype, pi.metadataurl, "forceStream", radioStreams: pi.radioStreams);
                });
                return;
            }
            int semicolonIndex = contentType.IndexOf(';');
            // Drops parameters after the first semicolon; for example, "audio/mpeg; charset=utf-8"
            // becomes "audio/mpeg".
            string contentTypeNoCharset = (semicolonIndex != -1) ? contentType.Substring(0, semicolonIndex) : contentType;

            System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                BaseRadioApplication.HideBusy();
                PlayerPage.OpenPlayerPage(pi.action, pi.uri, pi.title, pi.formattype, pi.metadataurl, contentTypeNoCharset, radioStreams: pi.radioStreams);
            });
        }

        /// <summary>
        /// With fewer than two streams, returns defaultUrl. Otherwise it takes the highest score
        /// over all streams for the wanted quality and returns the first untried stream with that
        /// score. For example, with A (hi 5, low 1) and B (hi 3, low 4), high quality gives A and
        /// low gives B. If A has failed, high finds no stream, First throws and defaultUrl is
        /// returned.
        /// </summary>
        public static string chooseStream(String defaultUrl, List<RadioStream> radioStreams)
        {
            if (radioStreams == null || radioStreams.Count < 2)
            {
                Logger.Log.Logger.Log("[chooseStream]\tradioStreams empty (or 1).\tDEFAULT to url=" + defaultUrl);
                return defaultUrl;
            }

            try
            {
                int pscorehi = (from RadioStream s in radioStreams select s.pscorehi).Max();
                int pscorelow = (from RadioStream s in radioStreams select s.pscorelow).Max();
                RadioStream selectedRadioStream;
                if (UseHighQualityAudio)
                {
                    selectedRadioStream = (from RadioStream s in radioStreams where s.pscorehi == pscorehi && !s.triedAndFailed == true select s).First();
                }
                else
                {
                    selectedRadioStream = (from RadioStream s in radioStreams where s.pscorelow == pscorelow && !s.triedAndFailed == true select s).First();
                }

                Logger.Log.Logger.Log("[chooseStream]\turl=" + selectedRadioStream.url + "\tpscorehi=" + selectedRadioStream.pscorehi + "\tpscorelow=" + selectedRadioStream.pscorelow);

                return selectedRadioStream.url;
            }
            catch (Exception)
            {
                Logger.Log.Logger.Log("[chooseStream]\texception.\tdefaultUrl=" + defaultUrl);
                return defaultUrl;
            }
        }

        /// <summary>
        /// The value is in 100-nanosecond ticks; for example, 5,000,000 ticks vibrate for half a
        /// second. The default controller is fetched once and cached.
        /// </summary>
        public static void Vibrate(int ticks)
        {
            if (sVibrateController == null)
            {
                sVibrateController = VibrateController.Default;
            }
            sVibrateController.Start(new TimeSpan(ticks));
        }

        protected static VibrateController sVibrateController = null;
    }
}
