/*
 * Main menu page: it shows the last sync date, sends menu picks to other pages, and turns incoming
 * query parameters into onward navigation to the Sync page. Each arrival in OnNavigatedTo
 * refreshes the debug panel and the date, reads "initiated" to tag SYNCPAGE or to resume a
 * suspended sync, removes that parameter, and then opens SYNCPAGE when DoAuth is "true". The
 * "activateDebugMenu" preference, the sync history dates and the FlagStateManager suspend and
 * status flags are read here and are also written elsewhere, for example by the Settings page.
 */
using IXNOTIAAppResources;
using MelreVel;
using com.quavizo.app;
using com.tortatra.app;
using com.tortatra.basis;
using com.tortatra.service.phonebackupClient;
using com.tortatra.service.sync;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using Microsoft.Phone.Shell;
using Phonebackup;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.ComponentModel;
using System.Windows.Resources;
using System.Windows.Navigation;
using System.Threading.Tasks;
using Microsoft.Phone.BackgroundTransfer;
using System.IO.IsolatedStorage;
using System.Xml.Linq;
using Windows.ApplicationModel.Store;
using Microsoft.Xna.Framework;
using System.Runtime.Serialization.Json;
using System.Windows.Threading;
using PhoneBackupPrefDatabase;
using Microsoft.Phone.Net;
using Microsoft.Phone.Net.NetworkInformation;

namespace TALLERIA.Sources.Pages
{
    public partial class MainMenu : PhoneApplicationPage
    {

        private const string TAG = "MainMenuPage - ";

        /// <summary>
        /// Values for the "initiated" query parameter; INITIATED_MENU is sent to Sync from here and
        /// from RemoveExistingContacts, and OnNavigatedTo also accepts it.
        /// </summary>
        public const string INITIATED = "initiated";
        public const string INITIATED_SCHEDULE = "FromReminder";
        public const string INITIATED_SAN = "FromSAN";
        public const string INITIATED_RETRY = "FromRetry";
        public const string INITIATED_RESUME_SYNC = "ForResume";
        public const string INITIATED_SLOW_SYNC = "ForSlowSync";
        public const string INITIATED_MENU = "FromMenu";

        Context mContext;
        IPhonebackupClient mClient;

        BackgroundWorker worker;
        Popup popup;

        App myApp;

        /// <summary>
        /// Target of the DoAuth navigation. OnNavigatedTo may append an initiated query to it, and
        /// since it is an instance field the appended text stays for the life of this page object.
        /// </summary>
        string SYNCPAGE = "/Sources/Pages/Sync.xaml";

        // Constructeur
        public MainMenu()
        {
            // Caches the App's context and client, then shows the debug panel only when both the
            // stored activateDebugMenu preference and the AppConfig switch are true.
            InitializeComponent();
            myApp = (App)Application.Current;
            mContext = myApp.context;
            mClient = myApp.Client;
            // We must not use : IsDebugMenuActivated 
            if (((bool)PhonebackupSyncCoreServices.getPreference(mClient, "activateDebugMenu", false)) && AppConfig.ENABLE_SETTING_OPTION_MENU)
            {
                DebugPanel.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                DebugPanel.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // The same visibility check runs again on every arrival, so a preference changed on
            // the Settings page takes effect when the user comes back.
            base.OnNavigatedTo(e);

            // We must not use : IsDebugMenuActivated 
            if (((bool)PhonebackupSyncCoreServices.getPreference(mClient, "activateDebugMenu", false)) && AppConfig.ENABLE_SETTING_OPTION_MENU)
            {
                DebugPanel.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                DebugPanel.Visibility = System.Windows.Visibility.Collapsed;
            }

            LayoutRoot.Opacity = 1;

            // getLastSyncDate returns DateTime.MinValue when the lookup fails or finds no date,
            // and that value selects the "none" text instead of a formatted date.
            DateTime lastSyncDate = getLastSyncDate();
            if (lastSyncDate == DateTime.MinValue)
            {
                this.LastSyncDateText.Text = TextResources.Main_page_last_sync_date_none;
            }
            else
            {
                // The pattern gives full day and month names and a 12-hour clock with an AM/PM
                // designator, formatted in the current culture.
                this.LastSyncDateText.Text = (String.Format(TextResources.Main_page_last_sync_date, lastSyncDate.ToString("dddd dd MMMM yyyy hh:mm tt")));

            }

            string initiated = null;
            if (NavigationContext.QueryString.TryGetValue(INITIATED, out initiated))
            {
                // Only the listed values act; any other value leaves SYNCPAGE unchanged and starts
                // nothing.
                switch (initiated)
                {
                    // RemoveExistingContacts sends FromExstFirstUse together with DoAuth=true, so
                    // that path ends on Sync.xaml?initiated=FromExstFirstUse through the DoAuth
                    // check below.
                    case "FromExstFirstUse":
                        SYNCPAGE = SYNCPAGE + "?initiated=FromExstFirstUse";
                        break;
                    // Resumes only when the stored suspend state is exactly 2; StartSuspendedSync
                    // resets the flags and queues navigation to Sync.
                    case "FromSplash":
                        // Auto-start sync after extended sync got suspended
                        if (IsPreviousSyncSuspended())
                        {
                            StartSuspendedSync();
                        }
                        break;
                    case INITIATED_MENU:
                        //do nothing
                        break;
                    case "FromSettings":
                        SYNCPAGE = SYNCPAGE + "?initiated=FromSettings";
                        break;
                }
            }
            // Removing the entry means a later read of this page's query string finds no initiated
            // value, so the switch above cannot act on it a second time.
            NavigationContext.QueryString.Remove(INITIATED);

            string strDoAuth = "DoAuth";
            string Value = null;
            NavigationContext.QueryString.TryGetValue(strDoAuth, out Value);
            // Only the exact string "true" triggers navigation, and SYNCPAGE may by now carry the
            // query appended above.
            if (Value != null && Value.Equals("true"))
            {
                NavigationService.Navigate(new Uri(SYNCPAGE, UriKind.Relative));
            }
        }

        /// <summary>
        /// The whole back stack is cleared and e is not cancelled, so the default back action finds
        /// no page to return to and leaves the app.
        /// </summary>
        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            //SyncHistoryPage is back in the history, hence removing it on the "back from MainMenu"
            while (NavigationService.CanGoBack)
            {
                NavigationService.RemoveBackEntry();
            }
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // Acts only when a worker exists and is still busy: it requests cancellation and
            // closes the popup.
            if (worker != null && worker.IsBusy)
            {
                worker.CancelAsync();
                if (popup != null)
                {
                    popup.IsOpen = false;
                }
            }
        }

        private void ShowWifiErrorPopup()
        {
            // The message box is shown from a thread-pool task; OK terminates the application, and
            // any other result returns without action.
            Task.Factory.StartNew(() =>
            {
                var result = MyMessageBox.Show(TextResources.WifiErrorTxt, TextResources.WifiErrorTitle, TextResources.WifiErrorButtonOK, null);
                if (result == MyMessageBoxResult.OK)
                {
                    Application.Current.Terminate();
                }
            });
        }

        #region UI controls
        /// <summary>
        /// MainMenu list selection
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lstMainMenu_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The list position decides the target: 0 Sync tagged FromMenu, 1 Logs, 2 Settings, 3
            // Help, 4 About, 5 DebugPage.
            int selectedIndex = lstMainMenu.SelectedIndex;
            switch (selectedIndex)
            {
                case 0:
                    // Each navigation is queued on the dispatcher, so it runs after this handler
                    // has returned and the selection reset below has happened.
                    Dispatcher.BeginInvoke(() => {  NavigationService.Navigate(new Uri("/Sources/Pages/Sync.xaml" + "?initiated=" + INITIATED_MENU, UriKind.Relative)); });
                    break;
                case 1:
                    Dispatcher.BeginInvoke(() => { NavigationService.Navigate(new Uri("/Sources/Pages/Logs.xaml", UriKind.Relative)); });
                    break;
                case 2:
                    Dispatcher.BeginInvoke(() => {  NavigationService.Navigate(new Uri("/Sources/Pages/Settings.xaml", UriKind.Relative)); });
                    break;
                case 3:
                    Dispatcher.BeginInvoke(() => {  NavigationService.Navigate(new Uri("/Sources/Pages/Help.xaml", UriKind.Relative)); });
                    break;
                case 4:
                    Dispatcher.BeginInvoke(() => {  NavigationService.Navigate(new Uri("/Sources/Pages/About.xaml", UriKind.Relative)); });
                    break;
                case 5:
                    Dispatcher.BeginInvoke(() => {  NavigationService.Navigate(new Uri("/Sources/Pages/DebugPage.xaml", UriKind.Relative)); });
                    break;
            }
            // Clearing the selection lets the same item be picked again, and any SelectionChanged
            // raised by this reset sees index -1, which matches no case.
            lstMainMenu.SelectedIndex = -1;
        }
        #endregion

        /// <summary>
        /// Retrieve last sync date
        /// </summary>
        /// <returns>the last sync date, DateTime.Min if error</returns>
        private DateTime getLastSyncDate()
        {
            // MinValue is returned unchanged when getSyncHistoryDates returns nonzero or when no
            // parameter key starts with SyncHistoryDate.
            DateTime lastSyncDate = DateTime.MinValue;

            Intent getHistoryDatesIntent = new Intent(SyncCoreServices.ACTION_GET_SYNC_HISTORY_DATES);
            int res = PhonebackupSyncCoreServices.getSyncHistoryDates(mClient, getHistoryDatesIntent);

            if (0 == res)
            {
                // The first matching key in the dictionary's enumeration order wins, and the loop
                // stops there.
                foreach (KeyValuePair<string, Object> kvp in getHistoryDatesIntent.Parameters)
                {
                    string key = kvp.Key;
                    if (key.StartsWith("SyncHistoryDate"))
                    {
                        // The value is read as a tick count. For example, 0 gives
                        // DateTime.MinValue, which shows as no sync, and 864000000000 gives one
                        // day after MinValue.
                        lastSyncDate = new DateTime(Convert.ToInt64(kvp.Value));
                        break;
                    }
                }
            }

            return lastSyncDate;
        }

        /// <summary>
        /// Start the suspended syncing process
        /// </summary>
        private void StartSuspendedSync()
        {
            // Set Sync State to NONE
            FlagStateManager.updateSyncSuspendState(0);
            // With both flags at 0, the next splash arrival finds no suspended sync and
            // IfLastSyncError reports no error; Sync then opens with the INITIATED_RESUME_SYNC
            // value.
            FlagStateManager.updateSyncStatus(0);

            Dispatcher.BeginInvoke(() => { NavigationService.Navigate(new Uri("/Sources/Pages/Sync.xaml?initiated=ForResume", UriKind.Relative)); });
        }

        /// <summary>
        /// Determines if the previous sync process has been suspended
        /// </summary>
        /// <returns>True or False</returns>
        private bool IsPreviousSyncSuspended()
        {
            // True only for a state of exactly 2; 0, 1 or any other value gives false.
            int suspendState = FlagStateManager.getSyncSuspendState();

            if (suspendState == 2)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines if the previous sync process is suspending
        /// </summary>
        /// <returns>True or False</returns>
        private bool IsPreviousSyncSuspending()
        {
            int suspendState = FlagStateManager.getSyncSuspendState();

            if (suspendState == 1)
            {
                return true;
            }

            return false;            
        }

        /// <summary>
        /// Determines if there was an error in the last sync
        /// </summary>
        /// <returns>True or False</returns>
        private bool IfLastSyncError()
        {
            // Any nonzero status, positive or negative, counts as an error.
            int syncStatus = FlagStateManager.getSyncStatus();

            if (syncStatus == 0)
            {
                return false;
            }

            return true;
        }

        #region MainMenu icon controls

        /// <summary>
        /// Each menu entry has an enter/leave pair that swaps its icon between the selected and
        /// normal image while the pointer is over the text.
        /// </summary>
        private void txtSyncnow_MouseEnter(object sender, MouseEventArgs e)
        {
            ControlUtils.setImage(imgSyncnow, "/Assets/ic-sync-now-selected.png");
        }

        private void txtSyncnow_MouseLeave(object sender, MouseEventArgs e)
        {
            ControlUtils.setImage(imgSyncnow, "/Assets/ic-sync-now-normal.png");
        }

        private void txtLogs_MouseEnter(object sender, MouseEventArgs e)
        {
            ControlUtils.setImage(imgLogs, "/Assets/ic-sync-logs-selected.png");
        }

        private void txtLogs_MouseLeave(object sender, MouseEventArgs e)
        {
            ControlUtils.setImage(imgLogs, "/Assets/ic-sync-logs-normal.png");
        }

        private void txtSettings_MouseEnter(object sender, MouseEventArgs e)
        {
            ControlUtils.setImage(imgSettings, "/Assets/ic-sync-settings-selected.png");
        }

        private void txtSettings_MouseLeave(object sender, MouseEventArgs e)
        {
            ControlUtils.setImage(imgSettings, "/Assets/ic-sync-settings-normal.png");
        }

        private void txtHelp_MouseEnter(object sender, MouseEventArgs e)
        {
            ControlUtils.setImage(imgHelp, "/Assets/ic-help-selected.png");
        }

        private void txtHelp_MouseLeave(object sender, MouseEventArgs e)
        {
            ControlUtils.setImage(imgHelp, "/Assets/ic-help-normal.png");
        }

        private void txtAbout_MouseEnter(object sender, MouseEventArgs e)
        {
            ControlUtils.setImage(imgAbout, "/Assets/ic-about-selected.png");
        }

        private void txtAbout_MouseLeave(object sender, MouseEventArgs e)
        {
            ControlUtils.setImage(imgAbout, "/Assets/ic-about-normal.png");
        }
        #endregion
    }
}
