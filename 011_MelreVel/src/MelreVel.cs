/*
 * Runs as the phone's scheduled background agent. For periodic tasks it first decides whether to
 * show usage reminders or refresh the retry tile, then it hands every task to
 * PhonebackupBackgroundAgent and signals completion. Reminder state comes from the shared
 * preference database through IxtaDorerancesManager, and retry state comes from
 * RetrySettingsManager; both are read again on every run. UpdateNotification takes an integer
 * source code, reskins the primary and secondary tiles and may call DisplayToast. DisplayToast
 * builds a toast whose link carries an initiated value back to the splash page, and both methods
 * look up their text by local integer keys in getTextResource.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Scheduler;
using com.tortatra.backgroundagent;
using Microsoft.Phone.Shell;
using IXNOTIAAppResources;
using PhonebackupBackgroundAgent;

namespace MelreVel
{
    using System;
    using System.Diagnostics;
    using System.Resources;
    using com.quavizo.MelvoBex;
    using com.quavizo.MelvoBex.ViewModel;
    using com.tortatra.backgroundagent;
    using Logging;
    using Microsoft.Phone.Scheduler;
    using Microsoft.Phone.Shell;
    using System.Windows.Media;
    using System.Windows;


    /// <summary>
    /// The agent passes itself to PhonebackupBackgroundAgent as its IBackgroundAgentResources, so
    /// the helper works against this instance.
    /// </summary>
    public class MelreVel : ScheduledTaskAgent,IBackgroundAgentResources
    {
        #region Class Const
        private const string TAG = "MelreVel - ";
        public const string INITIATED = "initiated";
        /// Created from a tile action and the background agent thread
        public const string INITIATED_TILE = "FromTile";

        public const string TILE_PAGE_URI = "/Sources/Pages/SplashPage.xaml";

        // LAI toast identifier
        private const int TOAST_TITLE_SAN = 201;
        /// <summary>
        /// These numbers are only lookup keys for getTextResource, not resource identifiers. Every
        /// key in this class must be unique, because each one is a case label in that switch.
        /// </summary>
        private const int TOAST_TITLE_POLL = 202;
        private const int TOAST_TITLE_RETRY = 203;
        private const int TOAST_TITLE_NOSYNC = 204;
        private const int TOAST_TITLE_NOLAUNCH = 205;

        private const int TOAST_TILE = 100;        
        private const int TOAST_CONTENT_SAN = 101;
        private const int TOAST_CONTENT_POLL = 102;
        private const int TOAST_CONTENT_RETRY = 103;
        private const int TOAST_CONTENT_NOLAUNCH = 104;
        private const int TOAST_CONTENT_NOSYNC = 105;                

        // Default values
        private const int TILE_TITLE = 6;
        /// <summary>
        /// Tile text keys come in groups of a title plus three wide-content keys, and
        /// getTextResource maps each key to its TextResources string.
        /// </summary>
        private const int TILE_WIDE_CONTENT_1 = 7;
        private const int TILE_WIDE_CONTENT_2 = 8;
        private const int TILE_WIDE_CONTENT_3 = 9;

        private const int TILE_SAN_TITLE = 10;
        private const int TILE_SAN_WIDE_CONTENT_1 = 11;
        private const int TILE_SAN_WIDE_CONTENT_2 = 12;
        private const int TILE_SAN_WIDE_CONTENT_3 = 13;

        private const int TILE_SCHEDULE_TITLE = 14;
        private const int TILE_SCHEDULE_WIDE_CONTENT_1 = 15;
        private const int TILE_SCHEDULE_WIDE_CONTENT_2 = 16;
        private const int TILE_SCHEDULE_WIDE_CONTENT_3 = 17;

        private const int TILE_SYNC_ERROR_TITLE = 18;
        private const int TILE_SYNC_ERROR_WIDE_CONTENT_1 = 19;
        private const int TILE_SYNC_ERROR_WIDE_CONTENT_2 = 20;
        private const int TILE_SYNC_ERROR_WIDE_CONTENT_3 = 21;

        private const int TILE_SYNC_SUSPENDED_TITLE = 22;
        private const int TILE_SYNC_SUSPENDED_WIDE_CONTENT_1 = 23;
        private const int TILE_SYNC_SUSPENDED_WIDE_CONTENT_2 = 24;
        private const int TILE_SYNC_SUSPENDED_WIDE_CONTENT_3 = 25;

        private const int TILE_SYNC_RETRY_TITLE = 26;
        private const int TILE_SYNC_RETRY_WIDE_CONTENT_1 = 27;
        private const int TILE_SYNC_RETRY_WIDE_CONTENT_2 = 28;
        private const int TILE_SYNC_RETRY_WIDE_CONTENT_3 = 29;

        private const int TOAST_CONTENT_CPT_SUSPEND_BA = 31;
        private const int TOAST_TITLE_CPT_SUSPEND_BA = 32;

        private const int TOAST_CONTENT_SYNC_SUCCESS = 33;
        private const int TOAST_TITLE_SYNC_SUCCESS = 34;

        // Color Resources
        private const int TILE_BACKGROUND_COLOR = 1000;
        #endregion

        #region Class Members
        private PhonebackupBackgroundAgent.PhonebackupBackgroundAgent _phonebackupBackgroundAgent;

        private static volatile bool _classInitialized;

        private RetrySchedule mRetrySchedule;

        private DiscoveryModes mDiscoveryModes;

        /// <summary>
        /// Started in the constructor and handed to PhonebackupBackgroundAgent.OnInvoke, so it
        /// measures time from agent construction rather than from when the task began.
        /// </summary>
        Stopwatch stopWatch;

        #endregion

        #region Constructor


        /// <remarks>
        /// ScheduledAgent constructor, initializes the UnhandledException handler
        /// </remarks>
        public MelreVel()
        {
            stopWatch = new Stopwatch();
            stopWatch.Start();

            // The helpers are built once per agent instance. RetrySchedule reads its stored retry
            // times at this point.
            _phonebackupBackgroundAgent = new PhonebackupBackgroundAgent.PhonebackupBackgroundAgent(this);
            mRetrySchedule = new RetrySchedule();
            mDiscoveryModes = new DiscoveryModes();

            // The handler is attached through the dispatcher, so it is registered later on the UI
            // thread rather than during construction.
            Deployment.Current.Dispatcher.BeginInvoke(delegate
            {
                Application.Current.UnhandledException += ScheduledAgent_UnhandledException;
            });
        }

        #endregion

        #region override handlers

        #region UnhandledException

        /// <summary>
        /// Code to execute on Unhandled Exceptions
        /// </summary>
        private void ScheduledAgent_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // It only logs and breaks when a debugger is attached. The event args are never marked
            // handled, so in every case the exception continues on the platform's default path.
            if (Debugger.IsAttached)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "ScheduledAgent_UnhandledException");
                // An unhandled exception has occurred; break into the debugger
                Debugger.Break();
            }
        }
        #endregion

        #region OnInvoke
        /// <summary>
        /// Agent that runs a scheduled task
        /// </summary>
        /// <param name="task">
        /// The invoked task
        /// </param>
        /// <remarks>
        /// This method is called when a periodic or resource intensive task is invoked
        /// </remarks>
        protected override void OnInvoke(ScheduledTask task)
        {
            // Only periodic tasks run the reminder checks; other task kinds go straight to
            // PhonebackupBackgroundAgent. The launch check runs before the retry check, and both
            // finish before the delegated work starts.
            if (task is PeriodicTask)
            {
                CheckApplicationLaunchStatus();
                CheckRetryTimeReach();
            }

            // Every task, periodic or not, is handed on with the running stopwatch.
            _phonebackupBackgroundAgent.OnInvoke(task, stopWatch);

            // Call NotifyComplete() to free up agent’s memory (inform that the background agent finish the processing)
            // It is very important to call this method.
            // Otherwise, the background agent assume that they don’t finish their job and let it consume as much as possible from the 6MB of memory
            NotifyComplete();
        }
        #endregion


        #region CheckRetryTimeReach

        private void CheckRetryTimeReach()
        {
            // A reached retry time only reskins the tiles through UpdateNotification. The retry
            // branch there shows no toast and leaves the retry settings in place, so the tile is
            // set again on each periodic run until the current check in RetrySettingsManager
            // changes.
            if (mRetrySchedule.isRetryTimeReached())
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_TRACE, TAG, "CheckRetryTimeReach +  :- time reached");
                //Let the application know that reminder is reached
                UpdateNotification(RetrySchedule.BACKGROUND_AGENT_SOURCE_RETRY);
            }
        }
        #endregion

        private void CheckApplicationLaunchStatus()
        {
            // This is the same database file the app uses. When it is missing, createDatabase
            // builds it with IsApplicationLaunched false and a launch date of now, so this run
            // takes the not-launched branch with 0 days elapsed and shows no toast.
            string t_DbPath = "Data Source=isostore:/IxtaDorSharedData.sdf";
            SharedDataViewModelIxtaDor viewModelIxtaDor = new SharedDataViewModelIxtaDor(t_DbPath);

            if (!viewModelIxtaDor.SDContext.DatabaseExists())
            {//this condition shouldn't normally occur,
              // if background is running then the preference database should have already been created by app.
              //However to avoid exceptions i have added this if block to create DB if for some weird reason DB hasn't been created yet

                mDiscoveryModes.createDatabase(viewModelIxtaDor);
            }

            bool tIsAppLaunched = IxtaDorerancesManager.getIsApplicationLaunched();

            if (tIsAppLaunched == true)
            {
                // The sync date and the threshold are read once here and used for the whole check.
                DateTime tLastSyncDate = IxtaDorerancesManager.getLastSyncDate();
                int tLastSyncDaysRepeat = IxtaDorerancesManager.getNoSyncRepeatDays();

                // if this is first time after usage start (or initial start)
                if (tLastSyncDate.Equals(new DateTime(1950, 1, 1)))
                {
                    // The placeholder is swapped for now and saved, so the reminder interval
                    // counts from the first check after launch rather than from 1950. On this run
                    // hours is about 0, so no toast follows unless the threshold is 0 or less.
                    tLastSyncDate = DateTime.Now;
                    IxtaDorerancesManager.updateLastSyncDate(tLastSyncDate);
                }

                DateTime tCurrentDate = DateTime.Now;

                TimeSpan tDif = tCurrentDate.Subtract(tLastSyncDate);
                // TotalHours is fractional, so 3.9 hours against a threshold of 4 does not fire;
                // the first periodic run after 4.0 hours does.
                double hours = tDif.TotalHours;

                // Elapsed hours are compared with the NoSyncRepeatDays value, which holds hours
                // despite its name (the app stores its NoSyncRepeatHours setting there). With
                // the database default of 4, the reminder fires once 4 hours have passed since
                // the stored sync date.
                if (hours >= tLastSyncDaysRepeat)
                {
                    LoggingHelper.LogMessage(ZONE_TYPE.ZONE_TRACE, TAG, "CheckApplicationLaunchStatus +  :-discovery days passed");

                    // After a reminder fires, the date moves to now and the threshold is
                    // overwritten with the offset value, so later reminders repeat at the offset
                    // interval. With the defaults 4 and 1, the first toast comes 4 hours after the
                    // start date and each later one 1 hour after the previous toast, checked only
                    // when the periodic task runs.
                    int tDRHO = IxtaDorerancesManager.getNoSyncRepeatHoursOffset();

                    IxtaDorerancesManager.updateLastSyncDate(tCurrentDate);
                    IxtaDorerancesManager.updateNoSyncRepeatDays(tDRHO);
                    DisplayToast(DiscoveryModes.BACKGROUND_AGENT_SOURCE_NOSYNC);
                }
            }
            else
            {
                DateTime tLastAppLaunchDate = IxtaDorerancesManager.getApplicationLastLaunchDate();

                // .Days counts whole days, truncated. The toast appears once at least 30 full days
                // have passed, and because the launch date is then set to now, it repeats every 30
                // days while the app stays unlaunched.
                int tDaysSinceLaunch = DateTime.Now.Subtract(tLastAppLaunchDate).Days;

                if (tDaysSinceLaunch >= DiscoveryModes.DISCOVERYMODE_DAYS)
                {
                    LoggingHelper.LogMessage(ZONE_TYPE.ZONE_TRACE, TAG, "CheckApplicationLaunchStatus +  :-No Launch discovery days passed");

                    IxtaDorerancesManager.updateApplicationLastLaunchDate(DateTime.Now);
                    DisplayToast(DiscoveryModes.BACKGROUND_AGENT_SOURCE_NOLAUNCH);

                }
            }

        }

        #region DisplayToast
        /**
         * Display a toast to inform the user
         * 
         * */
        public void DisplayToast(int a_Source)
        {


            // A source that matches no case below leaves the title and content unset and the
            // function id empty.
            ShellToast shellToast = new ShellToast();
            string t_ToastFuncId = "";

            // Cases 1 and 2 are literal source codes, while 6, 7 and 8 come from RetrySchedule and
            // DiscoveryModes. All labels must stay distinct for this switch to compile.
            switch (a_Source)
            {
                case 1:

                    t_ToastFuncId = "FromSAN";
                    shellToast.Content = getTextResource(TOAST_CONTENT_SAN);
                    shellToast.Title = getTextResource(TOAST_TITLE_SAN);
                    break;
                case 2:

                    t_ToastFuncId = "FromReminder";
                    shellToast.Content = getTextResource(TOAST_CONTENT_POLL);
                    shellToast.Title = getTextResource(TOAST_TITLE_POLL);
                    break;

                case RetrySchedule.BACKGROUND_AGENT_SOURCE_RETRY:

                    t_ToastFuncId = RetrySchedule.INITIATED_RETRY;
                    shellToast.Content = getTextResource(TOAST_CONTENT_RETRY);
                    shellToast.Title = getTextResource(TOAST_TITLE_RETRY);
                    break;

                case DiscoveryModes.BACKGROUND_AGENT_SOURCE_NOSYNC:
                    LoggingHelper.LogMessage(ZONE_TYPE.ZONE_TRACE, TAG, "DisplayToast Discovery Mode No Sync");
                    t_ToastFuncId = DiscoveryModes.INITIATED_DISCOVERYMODE_NOSYNC;
                    shellToast.Content = getTextResource(TOAST_CONTENT_NOSYNC);
                    shellToast.Title = getTextResource(TOAST_TITLE_NOSYNC);
                    break;

                case DiscoveryModes.BACKGROUND_AGENT_SOURCE_NOLAUNCH:
                    LoggingHelper.LogMessage(ZONE_TYPE.ZONE_TRACE, TAG, "DisplayToast Discovery Mode No launch");
                    t_ToastFuncId = DiscoveryModes.INITIATED_DISCOVERYMODE_NOLAUNCH;
                    shellToast.Content = getTextResource(TOAST_CONTENT_NOLAUNCH);
                    shellToast.Title = getTextResource(TOAST_TITLE_NOLAUNCH);
                    break;

                // Sources 4099 and 4098 set no function id, so their link ends with an empty
                // initiated value.
                case 4099:
                    LoggingHelper.LogMessage(ZONE_TYPE.ZONE_TRACE, TAG, "DisplayToast Max Slice");
                    shellToast.Content = getTextResource(TOAST_CONTENT_CPT_SUSPEND_BA);
                    shellToast.Title = getTextResource(TOAST_TITLE_CPT_SUSPEND_BA);
                    break;

                case 4098:
                    shellToast.Content = getTextResource(TOAST_CONTENT_SYNC_SUCCESS);
                    shellToast.Title = getTextResource(TOAST_TITLE_SYNC_SUCCESS);
                    break;

            }

            if (a_Source.Equals(DiscoveryModes.BACKGROUND_AGENT_SOURCE_NOLAUNCH) || a_Source.Equals(DiscoveryModes.BACKGROUND_AGENT_SOURCE_NOSYNC))
            {
                // The function id goes into the initiated query parameter of the splash page URI;
                // for example, source 8 gives
                // /Sources/Pages/SplashPage.xaml?initiated=FromDmNoSync.
                shellToast.NavigationUri = new Uri(TILE_PAGE_URI + "?initiated=" + t_ToastFuncId, UriKind.Relative);
                shellToast.Show();
                return;
            }
            // Set the uri to be redirected to the splash page
            shellToast.NavigationUri = new Uri(TILE_PAGE_URI + "?initiated=" + t_ToastFuncId, UriKind.Relative);
            shellToast.Show();

        }
        #endregion

        #endregion

        #region Tiles

        /// <summary>
        /// Update the tile and displays a notification if the notification parameter is true
        /// </summary>
        /// <param name="a_Source">
        /// The cause of the Tile update
        /// </param>
        public void UpdateNotification(int a_Source)
        {
            // Get the primary tile that was pinned to the start screen
            ShellTile appTile = TileTools.GetPrimaryTile();

            // Get the secondary tile that was pinned to the start screen
            ShellTile secTile = TileTools.GetSecondaryTile(TILE_PAGE_URI);

            // Sources 1, 2, 4096, 4097 and the retry source show the sync-now images and set
            // LaunchSyncOnStart to true. Source 4098 and the default branch restore the default
            // images, set it to false and clear the retry settings. Source 4099 changes no tile
            // and only sets the flag before showing its toast.
            switch (a_Source)
            {
                case 1:
                    FlipTileData SAN_Flip_Template = new FlipTileData();

                    SAN_Flip_Template.Title = getTextResource(TILE_SAN_TITLE);  

                    SAN_Flip_Template.SmallBackgroundImage = new Uri("/Assets/Tiles/Tile_Flip_SyncNow_Small.png", UriKind.Relative);
                    SAN_Flip_Template.BackgroundImage = new Uri("/Assets/Tiles/Tile_Flip_SyncNow_Medium.png", UriKind.Relative);
                    SAN_Flip_Template.WideBackgroundImage = new Uri("/Assets/Tiles/Tile_Flip_SyncNow_Wide.png", UriKind.Relative);

                    // The same template goes to the primary tile and to the secondary tile that
                    // GetSecondaryTile finds by the splash page URI.
                    TileTools.UpdateTile(appTile, SAN_Flip_Template);
                    TileTools.UpdateTile(secTile, SAN_Flip_Template);
                    IxtaDorerancesManager.updateLaunchSyncOnStart(true);
                    break;

                case 2:                    
                    FlipTileData Schedule_Flip_Template = new FlipTileData();

                    Schedule_Flip_Template.Title = getTextResource(TILE_SCHEDULE_TITLE);  

                    Schedule_Flip_Template.SmallBackgroundImage = new Uri("/Assets/Tiles/Tile_Flip_SyncNow_Small.png", UriKind.Relative);
                    Schedule_Flip_Template.BackgroundImage = new Uri("/Assets/Tiles/Tile_Flip_SyncNow_Medium.png", UriKind.Relative);
                    Schedule_Flip_Template.WideBackgroundImage = new Uri("/Assets/Tiles/Tile_Flip_SyncNow_Wide.png", UriKind.Relative);

                    TileTools.UpdateTile(appTile, Schedule_Flip_Template);
                    TileTools.UpdateTile(secTile, Schedule_Flip_Template);
                    IxtaDorerancesManager.updateLaunchSyncOnStart(true);
                    break;

                case 4099:
                    IxtaDorerancesManager.updateLaunchSyncOnStart(true);
                    DisplayToast(a_Source);
                    break;

                case 4096:
                    FlipTileData Schedule_Error_Flip_Template = new FlipTileData();

                    Schedule_Error_Flip_Template.Title = getTextResource(TILE_SYNC_ERROR_TITLE);

                    Schedule_Error_Flip_Template.SmallBackgroundImage = new Uri("/Assets/Tiles/Tile_Flip_SyncNow_Small.png", UriKind.Relative);
                    Schedule_Error_Flip_Template.BackgroundImage = new Uri("/Assets/Tiles/Tile_Flip_SyncNow_Medium.png", UriKind.Relative);
                    Schedule_Error_Flip_Template.WideBackgroundImage = new Uri("/Assets/Tiles/Tile_Flip_SyncNow_Wide.png", UriKind.Relative);

                    TileTools.UpdateTile(appTile, Schedule_Error_Flip_Template);
                    TileTools.UpdateTile(secTile, Schedule_Error_Flip_Template);
                    IxtaDorerancesManager.updateLaunchSyncOnStart(true);
                    break;

                case 4097:
                    FlipTileData Schedule_Suspended_Flip_Template = new FlipTileData();

                    Schedule_Suspended_Flip_Template.Title = getTextResource(TILE_SYNC_SUSPENDED_TITLE);

                    Schedule_Suspended_Flip_Template.SmallBackgroundImage = new Uri("/Assets/Tiles/Tile_Flip_SyncNow_Small.png", UriKind.Relative);
                    Schedule_Suspended_Flip_Template.BackgroundImage = new Uri("/Assets/Tiles/Tile_Flip_SyncNow_Medium.png", UriKind.Relative);
                    Schedule_Suspended_Flip_Template.WideBackgroundImage = new Uri("/Assets/Tiles/Tile_Flip_SyncNow_Wide.png", UriKind.Relative);

                    TileTools.UpdateTile(appTile, Schedule_Suspended_Flip_Template);
                    TileTools.UpdateTile(secTile, Schedule_Suspended_Flip_Template);
                    IxtaDorerancesManager.updateLaunchSyncOnStart(true);
                    break;

                case 4098:
                                        

                    // Only the primary tile is reset as a flip tile before the default template is
                    // applied; the secondary tile receives just the update.
                    TileTools.ResetTile(appTile, TypeOfTile.FLIP);
                    FlipTileData Sync_Next_Succeded_Flip_Template = new FlipTileData();

                    Sync_Next_Succeded_Flip_Template.Title = getTextResource(TILE_TITLE);

                    Sync_Next_Succeded_Flip_Template.SmallBackgroundImage = new Uri("/Assets/Tiles/Tile_Flip_Default_Small.png", UriKind.Relative);
                    Sync_Next_Succeded_Flip_Template.BackgroundImage = new Uri("/Assets/Tiles/Tile_Flip_Default_Medium.png", UriKind.Relative);
                    Sync_Next_Succeded_Flip_Template.WideBackgroundImage = new Uri("/Assets/Tiles/Tile_Flip_Default_Wide.png", UriKind.Relative);
                                        
                    TileTools.UpdateTile(appTile, Sync_Next_Succeded_Flip_Template);
                    TileTools.UpdateTile(secTile, Sync_Next_Succeded_Flip_Template);
                    IxtaDorerancesManager.updateLaunchSyncOnStart(false);

                    // Retry times of 0 and a current check of -1 (RetrySchedule.NO_CHECK) make
                    // isRetryTimeReached return false on later runs. This ends the retry tile
                    // refresh that CheckRetryTimeReach repeats.
                    RetrySettingsManager.updateRetryTime1(0);
                    RetrySettingsManager.updateRetryTime2(0);
                    RetrySettingsManager.updateRetryTime3(0);
                    RetrySettingsManager.updateCurrentCheck(-1);

                    // Unlike the default branch, 4098 also shows the sync-success toast after the
                    // tile and settings are written.
                    DisplayToast(a_Source);
                    break;

                // This branch is reached from CheckRetryTimeReach with source 6; the retry
                // settings are kept, so later runs can reach it again.
                case RetrySchedule.BACKGROUND_AGENT_SOURCE_RETRY:


                    FlipTileData Retry_Flip_Template = new FlipTileData();

                    Retry_Flip_Template.Title = getTextResource(TILE_SYNC_RETRY_TITLE);

                    Retry_Flip_Template.SmallBackgroundImage = new Uri("/Assets/Tiles/Tile_Flip_SyncNow_Small.png", UriKind.Relative);
                    Retry_Flip_Template.BackgroundImage = new Uri("/Assets/Tiles/Tile_Flip_SyncNow_Medium.png", UriKind.Relative);
                    Retry_Flip_Template.WideBackgroundImage = new Uri("/Assets/Tiles/Tile_Flip_SyncNow_Wide.png", UriKind.Relative);

                    TileTools.UpdateTile(appTile, Retry_Flip_Template);
                    TileTools.UpdateTile(secTile, Retry_Flip_Template);
                    IxtaDorerancesManager.updateLaunchSyncOnStart(true);
                    break;

                // Any unlisted source, including 7 and 8 if passed here, restores the default tile
                // and clears the retry state without showing a toast.
                default:

                    TileTools.ResetTile(appTile, TypeOfTile.FLIP);

                    FlipTileData Default_Flip_Template = new FlipTileData();

                    Default_Flip_Template.Title = getTextResource(TILE_TITLE);

                    Default_Flip_Template.SmallBackgroundImage = new Uri("/Assets/Tiles/Tile_Flip_Default_Small.png", UriKind.Relative);
                    Default_Flip_Template.BackgroundImage = new Uri("/Assets/Tiles/Tile_Flip_Default_Medium.png", UriKind.Relative);
                    Default_Flip_Template.WideBackgroundImage = new Uri("/Assets/Tiles/Tile_Flip_Default_Wide.png", UriKind.Relative);

                    TileTools.UpdateTile(appTile, Default_Flip_Template);
                    TileTools.UpdateTile(secTile, Default_Flip_Template);
                    IxtaDorerancesManager.updateLaunchSyncOnStart(false);

                    RetrySettingsManager.updateRetryTime1(0);
                    RetrySettingsManager.updateRetryTime2(0);
                    RetrySettingsManager.updateRetryTime3(0);
                    RetrySettingsManager.updateCurrentCheck(-1);
                    break;

            }
        }
        #endregion


        #region Local Textes and Color management

        /// <summary>
        /// Returns the text corresponding to the key
        /// </summary>
        /// <param name="a_Key">
        /// The key
        /// </param>
        /// <returns>
        /// The text associated with the key
        /// </returns>
        private String getTextResource(int a_Key)
        {
            // Keys that are not listed return the fixed fallback text instead of null. TOAST_TILE
            // and TOAST_TITLE_POLL both map to the poll toast title.
            string t_Value = null;
            switch (a_Key)
            {
                case TOAST_TITLE_NOSYNC:
                    t_Value = TextResources.NoSyncToastTitle;
                    break;
                case TOAST_TITLE_NOLAUNCH:
                    t_Value = TextResources.NoLaunchToastTitle;
                    break;                
                case TOAST_TILE:
                    t_Value = TextResources.ToastPollTitle;
                    break;                
                case TOAST_CONTENT_NOLAUNCH:
                    t_Value = TextResources.NoLaunchToastText;
                    break;
                case TOAST_CONTENT_NOSYNC:
                    t_Value = TextResources.NoSyncToastText;
                    break;                
                case TOAST_CONTENT_SAN:
                    t_Value = TextResources.ToastSanContent;
                    break;
                case TOAST_TITLE_SAN:
                    t_Value = TextResources.ToastSanTitle;
                    break;
                case TOAST_CONTENT_POLL:
                    t_Value = TextResources.ToastPollContent;
                    break;
                case TOAST_TITLE_POLL:
                    t_Value = TextResources.ToastPollTitle;
                    break;
                case TOAST_CONTENT_RETRY:
                    t_Value = TextResources.ToastRetryContent;
                    break;
                case TOAST_TITLE_RETRY:
                    t_Value = TextResources.ToastRetryTitle;
                    break;
                case TILE_TITLE:
                    t_Value = TextResources.Tile_Default_Title;
                    break;
                case TILE_WIDE_CONTENT_1:
                    t_Value = TextResources.TileDefaultContent1;
                    break;
                case TILE_WIDE_CONTENT_2:
                    t_Value = TextResources.TileDefaultContent2;
                    break;
                case TILE_WIDE_CONTENT_3:
                    t_Value = TextResources.TileDefaultContent3;
                    break;
                case TILE_SAN_TITLE:
                    t_Value = TextResources.TileSANTitle;
                    break;
                case TILE_SAN_WIDE_CONTENT_1:
                    t_Value = TextResources.TileSANContent1;
                    break;
                case TILE_SAN_WIDE_CONTENT_2:
                    t_Value = TextResources.TileSANContent2;
                    break;
                case TILE_SAN_WIDE_CONTENT_3:
                    t_Value = TextResources.TileSANContent3;
                    break;
                case TILE_SCHEDULE_TITLE:
                    t_Value = TextResources.TilePollTitle;
                    break;
                case TILE_SCHEDULE_WIDE_CONTENT_1:
                    t_Value = TextResources.TilePollContent1;
                    break;
                case TILE_SCHEDULE_WIDE_CONTENT_2:
                    t_Value = TextResources.TilePollContent2;
                    break;
                case TILE_SCHEDULE_WIDE_CONTENT_3:
                    t_Value = TextResources.TilePollContent3;
                    break;
                case TILE_SYNC_ERROR_TITLE:
                    t_Value = TextResources.Tile_Sync_Error_Title;
                    break;
                case TILE_SYNC_ERROR_WIDE_CONTENT_1:
                    t_Value = TextResources.Tile_Sync_Error_wideContent1;
                    break;
                case TILE_SYNC_ERROR_WIDE_CONTENT_2:
                    t_Value = TextResources.Tile_Sync_Error_wideContent2;
                    break;
                case TILE_SYNC_ERROR_WIDE_CONTENT_3:
                    t_Value = TextResources.Tile_Sync_Error_wideContent3;
                    break;
                case TILE_SYNC_SUSPENDED_TITLE:
                    t_Value = TextResources.Tile_Sync_Suspended_Title;
                    break;
                case TILE_SYNC_SUSPENDED_WIDE_CONTENT_1:
                    t_Value = TextResources.Tile_Sync_Suspended_wideContent1;
                    break;
                case TILE_SYNC_SUSPENDED_WIDE_CONTENT_2:
                    t_Value = TextResources.Tile_Sync_Suspended_wideContent2;
                    break;
                case TILE_SYNC_SUSPENDED_WIDE_CONTENT_3:
                    t_Value = TextResources.Tile_Sync_Suspended_wideContent3;
                    break;
                case TILE_SYNC_RETRY_TITLE:
                    t_Value = TextResources.TileRetryTitle;
                    break;
                case TILE_SYNC_RETRY_WIDE_CONTENT_1:
                    t_Value = TextResources.TileRetryContent1;
                    break;
                case TILE_SYNC_RETRY_WIDE_CONTENT_2:
                    t_Value = TextResources.TileRetryContent2;
                    break;
                case TILE_SYNC_RETRY_WIDE_CONTENT_3:
                    t_Value = TextResources.TileRetryContent3;
                    break;
                case TOAST_TITLE_CPT_SUSPEND_BA:
                    t_Value = TextResources.ToastCptSuspendedBATitle;
                    break;
                case TOAST_CONTENT_CPT_SUSPEND_BA:
                    t_Value = TextResources.ToastCptSuspendedBAContent;
                    break;
                case TOAST_CONTENT_SYNC_SUCCESS:
                    t_Value = TextResources.ToastBGSyncSuccessContent;
                    break;
                case TOAST_TITLE_SYNC_SUCCESS:
                    t_Value = TextResources.ToastBGSyncSuccessTitle;
                    break;
                default:
                    t_Value = "Unkown text resource";
                    break;
            }
            return t_Value;
        }

        /// <summary>
        /// Returns the color for a tile element
        /// </summary>
        
        /// <param name="a_Key">
        /// The type of element to modify
        /// </param>
        private Color getColorResource(int a_Key)
        {
            // Starts as opaque white. Only TILE_BACKGROUND_COLOR reads the configured hex string;
            // every other key keeps white.
            Color t_Color = Color.FromArgb(255, 255, 255, 255);
                        
            switch (a_Key)
            {
                case TILE_BACKGROUND_COLOR:
                    t_Color = ColorsUtils.ConvertHexStringToColour(ColorResources.TileBackgroundColor);
                    break;
                default:
                    t_Color = Color.FromArgb(255, 255, 255, 255); // White color                    
                    break;
            }

            return t_Color;
        }

        #endregion
    }
}
