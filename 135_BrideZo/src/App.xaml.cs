using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Phone.Shell;
using BrideZo.Resources;
using FenreVo.Util;
using Microsoft.Phone.Info;
using System.IO.IsolatedStorage;
using FenreVo.Model.Explore;
using FenreVo.Model.Library;
using TalnonoReaderWin8.Common;
using TalnonoReaderWin8.Model;
using TalnonoReaderWin8.ViewModels;
using TalnonoReaderWin8.Util;
using System.ComponentModel;
using FenreVo.ViewModels;
using BrideZo.ViewModels.Shop;
using FenreVo.Common;

namespace BrideZo
{
    public partial class App : Application
    {
        private static ReadingListViewModel readingListViewModel = null;
        private static ShopViewModel shopViewModel = null;

        public static bool IsLowMemDevice
        {
            get
            {
                if (IsolatedStorageSettings.ApplicationSettings.Contains("IsLowMemDevice"))
                {
                    isLowMemDeviceValue = (bool)IsolatedStorageSettings.ApplicationSettings["IsLowMemDevice"];
                }
                return isLowMemDeviceValue;
            }
            set
            {
                if (value != App.IsLowMemDevice)
                {
                    IsolatedStorageSettings.ApplicationSettings["IsLowMemDevice"] = value;
                }
            }
        }


        private static bool isLowMemDeviceValue;

        public static ReadingListViewModel ReadingListViewModel
        {
            get
            {
                // Delay creation of the ReadingList VM until we need it.
                if (readingListViewModel == null) readingListViewModel = new ReadingListViewModel();
                return readingListViewModel;
            }
        }

        public static void ClearReadingList()
        {
            readingListViewModel = null;
        }

        public static ShopViewModel ShopViewModel
        {
            get
            {
                // Delay creation of the Shop VM until we need it.
                if (shopViewModel == null) shopViewModel = new ShopViewModel();
                return shopViewModel;
            }
        }

        /// <summary>
        /// Provides easy access to the root frame of the Phone Application.
        /// </summary>
        /// <returns>The root frame of the Phone Application.</returns>
        public static PhoneApplicationFrame RootFrame { get; private set; }

        /// <summary>
        /// Constructor for the Application object.
        /// </summary>
        public App()
        {
            ThemeManager.ToDarkTheme();
            SettingManager.InitSettingManager();

#if !WP7
            // Global handler for uncaught exceptions.
            UnhandledException += Application_UnhandledException;
#endif
            // Standard Windows Phone initialization
            InitializeComponent();

            // Phone-specific initialization
            InitializePhoneApplication();

            // Language display initialization
            InitializeLanguage();

            // Show graphics profiling information while debugging.
            if (Debugger.IsAttached)
            {
                // Display the current frame rate counters.
                Application.Current.Host.Settings.EnableFrameRateCounter = true;

                // Disable the application idle detection by setting the UserIdleDetectionMode property of the
                // application's PhoneApplicationService object to Disabled.
                // Caution:- Use this under debug mode only. Application that disables user idle detection will continue to run
                // and consume battery power when the user is not using the phone.
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
            }
        }

        // Code to execute when the application is launching (eg, from Start)
        // This code will not execute when the application is reactivated
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
            AnalyticsManager.Instance.StartSession();
            CrittercismSDK.Crittercism.Init("YOUR_CRITTERCISM_APP_ID");
            SetupAppManagerChecker();
            IsLowMemDevice = Utils.IsLowMemDevice();
        }


        void Application_Activated(object sender, ActivatedEventArgs e)
        {
            SetupAppManagerChecker();
        }
        

        void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
        }

        // Code to execute when the application is closing (eg, user hit Back)
        // This code will not execute when the application is deactivated
        private void Application_Closing(object sender, ClosingEventArgs e)
        {
        }

        // Code to execute if a navigation fails
        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            if (System.Diagnostics.Debugger.IsAttached)
            {
                // A navigation has failed; break into the debugger
                System.Diagnostics.Debugger.Break();
            }
        }

        // Code to execute on Unhandled Exceptions
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            if (System.Diagnostics.Debugger.IsAttached)
            {
                // An unhandled exception has occurred; break into the debugger
                System.Diagnostics.Debugger.Break();
            }
        }

        #region Phone application initialization

        // Avoid double-initialization
        private bool phoneApplicationInitialized = false;

        // Do not add any additional code to this method
        private void InitializePhoneApplication()
        {
            if (phoneApplicationInitialized)
                return;

            // Create the frame but don't set it as RootVisual yet; this allows the splash
            // screen to remain active until the application is ready to render.
            RootFrame = new PhoneApplicationFrame();
            RootFrame.Navigated += CompleteInitializePhoneApplication;

            // Handle navigation URI mapping - this is where the deep linking gets done

            RootFrame.UriMapper = new Common.TalnonoUriMapper();

            // Handle navigation failures
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            // Handle reset requests for clearing the backstack
            RootFrame.Navigated += CheckForResetNavigation;

            // Ensure we don't initialize again
            phoneApplicationInitialized = true;
        }

        // Do not add any additional code to this method
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // Set the root visual to allow the application to render
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            // Remove this handler since it is no longer needed
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }

        private void CheckForResetNavigation(object sender, NavigationEventArgs e)
        {
            // If the app has received a 'reset' navigation, then we need to check
            // on the next navigation to see if the page stack should be reset
            if (e.NavigationMode == NavigationMode.Reset)
                RootFrame.Navigating += RootFrame_Navigating;
        }

        private void RootFrame_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // Unregister the event so it doesn't get called again
            RootFrame.Navigating -= RootFrame_Navigating;

            // Only reset the stack for app-initiated navigations; let the 
            // system handle it for tombstoned deep links
            if (e.NavigationMode != NavigationMode.New && e.NavigationMode != NavigationMode.Refresh)
                return;

            // Only handle deeplinking to the reader, cancel any others
            if (e.Uri.ToString().ToLower().Contains("reader.xaml?"))
                RootFrame.Navigated += ClearBackStackAfterReset;
            else if (e.Uri.ToString().Contains("encodedLaunchUri=talnono%3A%2F%2FLibrary%2F"))
                return;
            else
                e.Cancel = true;
        }
        private void ClearBackStackAfterReset(object sender, NavigationEventArgs e)
        {
            // Unregister the event so it doesn't get called again
            RootFrame.Navigated -= ClearBackStackAfterReset;

            // Only clear the stack for 'new' (forward) and 'refresh' navigations
            if (e.NavigationMode != NavigationMode.New && e.NavigationMode != NavigationMode.Refresh)
                return;

            // For UI consistency, clear the entire page stack
            while (RootFrame.RemoveBackEntry() != null)
            {
                ; // do nothing
            }
        }

        // Initialize the app's language and flow direction as defined in its localized resource strings.
        private void InitializeLanguage()
        {
            try
            {
                RootFrame.Language = XmlLanguage.GetLanguage(AppResources.ResourceLanguage);

                FlowDirection flow = (FlowDirection)Enum.Parse(typeof(FlowDirection), AppResources.ResourceFlowDirection);
                RootFrame.FlowDirection = flow;
            }
            catch
            {
                // The resource strings are invalid; break into the debugger
                if (Debugger.IsAttached)
                {
                    Debugger.Break();
                }

                throw;
            }
        }

        #endregion

        public async void TryToScheduleAutoDownloads()
        {
            DownloadManager.Instance.Reset();
            await SettingManager.LoadSettingsInfo();
            if (DeviceNetworkInformation.IsWiFiEnabled && SettingManager.Instance.IsUserSignIn)
            {
                if (AppManager.Instance.Library != null)
                {
                    var downloadDays = 0.0;
                    var deleteDays = 0.0;
                    if (SettingManager.Instance.UserSettings != null)
                    {
                        downloadDays = SettingManager.Instance.UserSettings.AutoDownloadDays;
                        deleteDays = SettingManager.Instance.UserSettings.AutoDeleteDays;
                    }

                    var library = await AppManager.Instance.GetLibrary();
                    if (library != null && library.IssueInfos != null && library.IssueInfos.Count > 0)
                    {
                        foreach (var issueInfo in library.IssueInfos)
                        {
                            if (downloadDays > 0.0 && !issueInfo.IsDownloaded)
                            {
                                if (Convert.ToDateTime(issueInfo.IssueDate) > DateTime.Now.AddDays(-downloadDays) && !issueInfo.IsDeleted)
                                {
                                    DownloadManager.Instance.QueueForDownload(issueInfo);
                                    continue;
                                }
                            }

                            if (deleteDays > 0.0)
                            {
                                if (Convert.ToDateTime(issueInfo.IssueDate) < DateTime.Now.AddDays(-deleteDays) && issueInfo.IsDownloaded)
                                {
                                    DownloadManager.Instance.DeleteIssue(issueInfo);
                                }
                            }
                        }

                        DownloadManager.Instance.Start();
                    }
                }
            }
        }

        public void SetupAppManagerChecker()
        {
			BindableBase bindable = AppManager.Instance as  BindableBase;
            bindable.PropertyChanged -= Handle_PropertyChanged_AppManager;
            bindable.PropertyChanged += Handle_PropertyChanged_AppManager;
        }

        private void Handle_PropertyChanged_AppManager(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("GetExplore") || e.PropertyName.Equals("GetLibrary"))
            {
                TryToSetupLiveTile();
            }

            if (e.PropertyName.Equals("GetLibrary") && AppManager.Instance.Library != null)
            {
                TryToScheduleAutoDownloads();
            }
        }

        private async void TryToSetupLiveTile()
        {
            bool useExplore = false;
            FenreVo.Model.Explore.Explore explore = await AppManager.Instance.GetExplore();
            if (explore != null)
            {
                useExplore = true;
            }
            
            bool useLibrary = false;
            bool liveTileLibrary = false;
            
            if (SettingManager.Instance.IsUserSignIn)
            {
                useLibrary = true;
            }

            if (useLibrary && AppManager.Instance.Library != null)
            {
                liveTileLibrary = true;
            }

            if (useLibrary)
            {
                // talnono premium, library tile enabled
                if (useExplore && liveTileLibrary)
                {
                    Setup_Next_Live_Tile_Update(true, true);
                } 
            }
            else
            {
                if (useExplore)
                {
                    // talnono free
                    Setup_Next_Live_Tile_Update(true, false);
                }
            }
        }

        
        private async void Setup_Next_Live_Tile_Update(bool useExplore, bool useLibrary)
        {
            List<Uri> imgUris = new List<Uri>();

            if (useExplore)
            {
                int count = 0;
                int numExploreLiveTiles = 4;
                FenreVo.Model.Explore.Explore explore = await AppManager.Instance.GetExplore();
                if (explore != null)
                {
                    foreach (ExcerptCategoryPreview categoryPreview in explore.Categories)
                    {
                        foreach (FeaturedExcerpt  excerpt in categoryPreview.Excerpts)
                        {
                            string fileName = string.Format("livetile_{0}", excerpt.Id);

                            try
                            {
                                await TalnonoImageProcessor.Instance.DownloadAndProcessSecondaryTileImage(excerpt.ThumbnailURL.Href, fileName);
                            }
                            catch
                            {}

                            var path = string.Format("isostore:/Shared/ShellContent/{0}.jpg", fileName);
                            
                            imgUris.Add(new Uri(path, UriKind.RelativeOrAbsolute));

                            count++;
                            if (count == numExploreLiveTiles) break;
                        }

                        if (count == numExploreLiveTiles) break;
                    }
                }
            }

            if (useLibrary)
            {
                // add Library issue artifacts to the live tile
                // very similar to above but uses Library.IssueInfos instead of Explore.Categories.Excerpts
                int maxIssueCount = 5;
                var recentIssues = new List<IssueInfo>();
                var issueInfos = AppManager.Instance.Library.IssueInfos;
                for (int i = 0; i < issueInfos.Count(); i++)
                {
                    if (i > (maxIssueCount - 1))
                        break;

                    recentIssues.Add(issueInfos[i]);
                }

                foreach (IssueInfo issue in recentIssues)
                {
                    string fileName = string.Format("livetile_{0}", issue.IssueId);

                    try
                    {
                        await TalnonoImageProcessor.Instance.DownloadAndProcessSecondaryTileImage(issue.ThumbnailUrl, fileName);
                    }
                    catch
                    { }

                    var path = string.Format("isostore:/Shared/ShellContent/{0}.jpg", fileName);
                    
                    imgUris.Add(new Uri(path, UriKind.RelativeOrAbsolute));
                }
            }

            // update the tile
            var tile = ShellTile.ActiveTiles.First();

            var cTileData = new CycleTileData
            {
                Title = "Talnono",
                CycleImages = imgUris.Count > 9 ? imgUris.Take(9).ToList() : imgUris
            };

            tile.Update(cTileData);
        }
    }
}
