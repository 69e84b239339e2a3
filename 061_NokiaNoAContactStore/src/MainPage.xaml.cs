/*
 * Runs one account operation chosen from the launch query string and then ends the app once the
 * SDK reports back. OnNavigatedTo restores or derives Action, logs launch analytics and dispatches
 * it: manage, add and settings start a silent sign-in, delete signs out, and sync starts nothing,
 * so OnPageLoaded quits. SDK results arrive through OnSDKResponseReceivedEvent on the UI thread,
 * where the page flags decide whether to open an SDK UI screen, show an error box or quit. Action
 * and isSilentSignIn survive tombstoning through the page State dictionary written in
 * OnNavigatedFrom. Quit stops the analytics session, removes the FromSettingsApp resource and
 * terminates.
 */
#define ENABLE_NAC_LOGGING

namespace Nokia.NoA.ContactStore
{
    using Nokia.Noa.Sdk;
    using Nokia.Noa.Sdk.Interface;
    using Nokia.NoA.ContactStore.Localization;
    using Nokia.NoA.ContactStore.NAC;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Navigation;
    using System.Windows.Threading;
    using Microsoft.Phone.Controls;
    using Microsoft.Phone.Shell;
    using System.Windows.Media;

    /// <summary>
    /// class for main page.
    /// </summary>
    public partial class MainPage : PhoneApplicationPage
    {
        /// <summary>
        /// To check if its a account management flow.
        /// </summary>
        private bool _isAccountManagementFlow;

        /// <summary>
        /// To check if web UI is launched.
        /// </summary>
        private bool _isSdkUiLaunched;

        /// <summary>
        /// To check if it is a settings draneno.
        /// </summary>
        private bool _isSettingsDraneNo;

        /// <summary>
        /// To check of silent sign in is set or not.
        /// </summary>
        private bool _isSilentSignIn;

        /// <summary>
        /// To check if its a new instance of the page.
        /// </summary>
        private bool _isNewPageInstance;

        /// <summary>
        /// To hold the action's.
        /// </summary>
        private string action = string.Empty;

        /// <summary>
        /// Gets or sets the action.
        /// </summary>
        /// <value>Value of action to set.</value>
        public string Action
        {
            get
            {
                return action;
            }

            set
            {
                action = value;
            }
        }

        /// <summary>
        /// Gets or sets the silentSignIn value.
        /// </summary>
        /// <value>True if silentSignIn has to be done otherwise false.</value>
        internal bool isSilentSignIn
        {
            get
            {
                return _isSilentSignIn;
            }

            set
            {
                _isSilentSignIn = value;
            }
        }

        /// <summary>
        /// Gets or sets the isSdkUILaunched value.
        /// </summary>
        /// <value>True if the SDK UI is launched otherwise false.</value>
        internal bool isSdkUiLaunched
        {
            get
            {
                return _isSdkUiLaunched;
            }

            set
            {
                _isSdkUiLaunched = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public MainPage()
        {
            this.InitializeComponent();
            this._isNewPageInstance = true;
            // App.NoaUtility is a lazily created static shared with App, so these handlers receive
            // the results of every sign-in or sign-out started from this page, including those
            // started from the Try again button.
            App.NoaUtility.SDKResponseReceivedEvent += this.OnSDKResponseReceivedEvent;
            App.NoaUtility.NoASignoutReceived += this.OnSignOutResponseEvent;
        }

        /// <summary>
        /// Event handler when page is loaded.
        /// </summary>
        /// <param name="sender">Object who raised the event.</param>
        /// <param name="e">Routed Event Arguments.</param>
        private void OnPageLoaded(object sender, RoutedEventArgs e)
        {
            this.overlayCanvas.Visibility = Visibility.Visible;
            this.Header.Text = StringLibrary.wp_sso_header_nokiaaccount;
            this.NoConnectionTitle.Text = StringLibrary.wp_sso_header_no_connection;
            this.NoConnectionText.Text = StringLibrary.wp_sso_txtlabel_no_connection;
            this.TryAgainButton.Content = StringLibrary.wp_sso_button_tryagain;
            this.CancelButton.Content = StringLibrary.wp_sso_button_cancel;
            // Sets both buttons to the taller ActualHeight so they line up. For example, 72
            // against 60 makes Cancel 72 high.
            if (this.TryAgainButton.ActualHeight > this.CancelButton.ActualHeight)
            {
                this.CancelButton.Height = this.TryAgainButton.ActualHeight;
            }
            else
            {
                this.TryAgainButton.Height = this.CancelButton.ActualHeight;
            }

            // The sync action issues no SDK call in OnNavigatedTo. Loaded follows OnNavigatedTo,
            // which has already set Action, so the page blocks the UI thread for one second and
            // then ends the app.
            if (this.Action == "sync")
            {
                Thread.Sleep(1000);
                this.Quit();
            }
        }

        /// <summary>
        /// This function is called when navigating away from the page.
        /// </summary>
        /// <param name="e">Event Args .</param>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // State is saved only when leaving forward. IsNavigationInitiator is false when the
            // navigation comes from outside the app, and TombstoneState then records that the
            // saved values must be read back if the page is rebuilt.
            if (e.NavigationMode != NavigationMode.Back)
            {
                this.State["Action"] = this.Action;
                this.State["TombstoneState"] = false;
                this.State["isSilentSignIn"] = this.isSilentSignIn;
                if (!e.IsNavigationInitiator)
                {
                    this.State["TombstoneState"] = true;
                }
            }
            
            // Analytics events logged while the page is away are attributed to the temporary
            // screen name.
            NacEnablerUtility.ScreenName = NacConstants.TemporaryScreenName;
        }
        
        /// <summary>
        /// This function is called once Navigation is Complete.
        /// </summary>
        /// <param name="e">Event Args .</param>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            NacEnablerUtility.ScreenName = NacConstants.SplashScreen;

            if (IsRightToLeftCulture())
            {
               this.FlowDirection = FlowDirection.RightToLeft; 
            }
            
            bool tombstonestate = false;
            // State is empty on a fresh launch, so the key is read only when entries exist.
            // Indexing a missing key would throw.
            if (this.State.Count != 0)
            {
                tombstonestate = (bool)this.State["TombstoneState"];
            }
            
            // A newly constructed page whose saved state says it was tombstoned takes Action and
            // isSilentSignIn from State. Because the local tombstonestate stays true, the launch
            // logging below is skipped and the saved action is run again.
            if (_isNewPageInstance && tombstonestate != false)
            {
                _isNewPageInstance = false;
                this.Action = this.State["Action"].ToString();
                this.isSilentSignIn = bool.Parse(this.State["isSilentSignIn"].ToString());
                this.State["TombstoneState"] = false;
            }
            else
            {
                // Same page instance returning after an external navigation: the flag is cleared
                // both locally and in State. The logging block then runs, and Action is read again
                // from the query string.
                if (tombstonestate)
                {
                    tombstonestate = false;
                    this.State["TombstoneState"] = tombstonestate;
                }
                else if (e.NavigationMode == NavigationMode.Back)
                {
                    if (!App.NoaUtility.OperationInProgress)
                    {
                        this.Quit();
                    }
                    else
                    {
                        return;
                    }
                }
                
                this._isNewPageInstance = false;
            }

            // Cleared on every arrival so the next success response may open an SDK UI screen
            // again.
            this._isSdkUiLaunched = false;

            // An "accountaction" query value becomes Action with origin "accountmanager". Without
            // it, Action is "settings". The launch time is measured from the LaunchApp start time
            // set in Application_Launching.
            if (tombstonestate == false)
            {
                Dictionary<string, string> customParams = new Dictionary<string, string>();
                if (this.NavigationContext.QueryString.ContainsKey("accountaction"))
                {
                    this.Action = this.NavigationContext.QueryString["accountaction"];
                    customParams.Add("pro_lnchorigin_origin", "accountmanager");
                }
                else
                {
                    this.Action = "settings";
                    customParams.Add("pro_lnchorigin_origin", "settings");
                }

                // Donot remove bellow lines of code 
                NacEnablerUtility.Log("pro_lnchorigin", customParams);
                Dictionary<string, string> lnchDuration = new Dictionary<string, string>();
                lnchDuration.Add("pro_lnchtime_time", NAC.TimeDifferenceCalculator.GetTimeDifference(NAC.TimeDifferenceCalculator.ApiType.LaunchApp));
                NacEnablerUtility.Log("pro_lnchtime", lnchDuration);
                
            }

            this.Connecting.Text = StringLibrary.wp_sso_message_connecting;
            // Skipped while the no-connection panel is visible, so returning to the retry prompt
            // starts nothing. The Try again button starts the next attempt.
            if (this.NoConnectionGrid.Visibility != Visibility.Visible)
            {
                switch (this.Action)
                {
                    // Marks the account-management flow so that AccountSuccess opens the
                    // AccountManagement UI instead of quitting.
                    case "manage":
                        this._isAccountManagementFlow = true;
                        this.isSilentSignIn = true;
                        App.NoaUtility.SignIn(true);
                        break;
                    // Silent sign-in without the management flag. AccountSuccess quits, and
                    // UIStatusAccountSyncSuccess opens the AccountCreation UI.
                    case "add":
                        this.isSilentSignIn = true;
                        App.NoaUtility.SignIn(true);
                        break;
                    case "sync":
                        NacEnablerUtility.Log("use_actmgsync", null);
                        this.Connecting.Text = StringLibrary.wp_sso_message_syncing;
                        break;
                    // Only the text and the sign-out call happen here. The outcome arrives through
                    // the two subscribed events.
                    case "delete":
                        NacEnablerUtility.Log("use_actmgdel", null);
                        this.Connecting.Text = StringLibrary.wp_sso_message_deleting;
                        App.NoaUtility.SignOut();
                        break;
                    // _isSettingsDraneNo is turned into the management flow on AccountSuccess. The
                    // FromSettingsApp resource is added on a later dispatcher pass and removed
                    // again in Quit.
                    case "settings":
                        this._isSettingsDraneNo = true;
                        this.Dispatcher.BeginInvoke(() =>
                        {
                            AddAppResSettingsFlow();
                        });
                        this.isSilentSignIn = true;
                        App.NoaUtility.SignIn(true);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Function to add App resource settings flow.
        /// </summary>
        private static void AddAppResSettingsFlow()
        {
            // The Contains check stops Add from throwing on a duplicate key when the settings
            // action runs a second time, for example after a dormant return.
            if (!Application.Current.Resources.Contains("FromSettingsApp"))
            {
                Application.Current.Resources.Add("FromSettingsApp", "true");
            }
        }

        /// <summary>
        /// Function to del App resource settings flow.
        /// </summary>
        private static void DelAppResSettingsFlow()
        {
            if (Application.Current.Resources.Contains("FromSettingsApp"))
            {
                Application.Current.Resources.Remove("FromSettingsApp");
            }
        }

        // Quits the application.
        private void Quit()
        {
            // Analytics are stopped and the settings marker removed before Terminate, because
            // nothing on this page runs after it.
            NacEnablerUtility.StopSession();
            DelAppResSettingsFlow();
            Application.Current.Terminate();
        }

        /// <summary>
        /// Event handler on Try again button click.
        /// </summary>
        /// <param name="sender">Object who raised the event.</param>
        /// <param name="e">Event Handler Arguments.</param>
        private void OnTryAgainButtonClick(object sender, RoutedEventArgs e)
        {
            // Both buttons are disabled and focus moved before the deferred block runs, so a
            // second tap cannot start a parallel sign-in. The block restores the progress UI and
            // signs in again, and the result returns through OnSDKResponseReceivedEvent.
            this.TryAgainButton.IsEnabled = false;
            this.Focus();
            this.CancelButton.IsEnabled = false;
            this.Dispatcher.BeginInvoke(() =>
            {
                this.NoConnectionGrid.Visibility = Visibility.Collapsed;
                SystemTray.SetBackgroundColor(this, (Color)Application.Current.Resources["PhoneBackgroundColor"]);
                this.overlayCanvas.Visibility = Visibility.Visible;
                this.progressIndicator.Visibility = Visibility.Visible;
                this.Connecting.Visibility = Visibility.Visible;
                this.isSilentSignIn = true;
                App.NoaUtility.SignIn(true);
            });
        }

        /// <summary>
        /// Event handler on Cancel button click.
        /// </summary>
        /// <param name="sender">Object who raised the event.</param>
        /// <param name="e">Event Handler Arguments.</param>
        private void OnCancelButtonClick(object sender, RoutedEventArgs e)
        {
            this.Quit();
        }

        /// <summary>
        /// To check if culture is rtl.
        /// </summary>
        /// <returns>True if culture direction is right to left else false.</returns>
        private static bool IsRightToLeftCulture()
        {
            // Compares the language part before the first hyphen. For example, "ar-SA" gives "ar"
            // and returns true, "en-US" gives "en" and returns false, and an empty name gives ""
            // and returns false.
            string name = CultureInfo.CurrentUICulture.Name;
            string lang = name.Split('-')[0];
            switch (lang)
            {
                case "ar":
                case "fa":
                case "div":
                case "syr":
                case "he":
                case "ur":
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Function to hide progress bar.
        /// </summary>
        private void HideProgressBar()
        {
            this.progressIndicator.IsIndeterminate = false;
            this.progressIndicator.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Event handler on SDK response received event.
        /// </summary>
        /// <param name="status">Error Status of the response.</param>
        /// <param name="accountinfo">Instance of account info.</param>
        /// <param name="needtoQuit">True if page needs to be closed otherwise false.</param>
        private void OnSDKResponseReceivedEvent(ErrorStatus status, IAccount accountinfo, bool needtoQuit)
        {
        
            // The handler changes controls, so all work is moved onto the UI thread. needtoQuit is
            // checked first and overrides any status.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                if (needtoQuit)
                {
                    App.NoaUtility.OperationInProgress = false;
                    this.Quit();
                }
                else if (status == Nokia.Noa.Sdk.ErrorStatus.AccountSuccess)
                {
                    this.HideProgressBar();
                    // A settings launch that succeeds during a silent sign-in is treated as
                    // account management.
                    if (this._isSettingsDraneNo && this._isSilentSignIn)
                    {
                        this._isAccountManagementFlow = true;
                        this._isSettingsDraneNo = false;
                    }

                    // Trace for settings: the first AccountSuccess opens AccountManagement and
                    // clears the flow flag. Any later AccountSuccess then reaches the final else
                    // branch and quits.
                    if (this._isAccountManagementFlow)
                    {
                        if (!this._isSdkUiLaunched)
                        {
                            App.NoaUtility.NoA.LaunchUI(NoAUIType.AccountManagement);
                            this._isSdkUiLaunched = true;
                            this._isAccountManagementFlow = false;
                            NacEnablerUtility.Log("use_setpgdisp", null);
                        }
                        else
                        {
                            this.Quit();
                        }
                    }
                    else
                    {
                        this.Quit();
                    }
                }
                else if (status == Nokia.Noa.Sdk.ErrorStatus.UIStatusAccountSyncSuccess)
                {
                    // The guard lets the creation UI open only once per arrival on the page.
                    // _isSdkUiLaunched is reset in OnNavigatedTo.
                    if (!_isSdkUiLaunched)
                    {
                        App.NoaUtility.NoA.LaunchUI(NoAUIType.AccountCreation);
                        this._isSdkUiLaunched = true;
                    }
                }
                else if (this.isSilentSignIn)
                {
                    if (status == Nokia.Noa.Sdk.ErrorStatus.NoAccountError)
                    {
                        this.Quit();
                    }
                    else
                    {
                        string message = string.Empty;
                        string title = string.Empty;
                        if (status == Nokia.Noa.Sdk.ErrorStatus.NetworkError)
                        {
                            title = StringLibrary.wp_error_general_networkerror_header;
                            message = StringLibrary.wp_error_general_connectionerror02;
                        }
                        else if (status == Nokia.Noa.Sdk.ErrorStatus.NetworkTimeOutError)
                        {
                            title = StringLibrary.wp_error_general_incorrectdate_header;
                            message = StringLibrary.wp_error_general_incorrectdate_text;
                        }
                        else
                        {
                            title = StringLibrary.wp_error_general_networkerror_header;
                            message = StringLibrary.wp_error_general_connectionerror01;
                        }

                        // The nested BeginInvoke shows the box on a later dispatcher pass.
                        // OperationInProgress and _isSilentSignIn are therefore reset before the
                        // message appears.
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            MessageBox.Show(message, title, MessageBoxButton.OK);
                            this.Quit();
                        });
                    }
                }
                else if (status == Nokia.Noa.Sdk.ErrorStatus.SystemError)
                {
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        MessageBox.Show(StringLibrary.wp_error_general_connectionerror01, StringLibrary.wp_error_general_networkerror_header, MessageBoxButton.OK);
                        this.Quit();
                    });
                }
                else
                {
                    this.Quit();
                }
                
                // Both flags are reset after every response, so a Back navigation that arrives
                // later quits instead of waiting.
                App.NoaUtility.OperationInProgress = false;
                this._isSilentSignIn = false;
            });
        }

        /// <summary>
        /// Event handler on Signout Response Event.
        /// </summary>
        private void OnSignOutResponseEvent()
        {
            // The sign-out event shows the deleting text even when sign-out was not started by the
            // delete action.
            this.Connecting.Text = StringLibrary.wp_sso_message_deleting;
        }
    }
}
