/*
 * Runs a settings page that turns motion data collection on and off through an RPC interface, asks
 * for consent before enabling it when consent isn't yet recorded, confirms turning it off and
 * clearing stored data, and keeps a consent flag and a cached-data flag in isolated storage
 * settings. The constructor opens the RPC link; if that fails, the switch is hidden and later API
 * calls are skipped because the interface field stays null. On navigation the page first handles a
 * pending service update, which may prompt for a restart, and then loads the API state and stored
 * flags into the switch and the clear button. Each popup sends its result to a handler method, and
 * most of these handlers end by calling UpdateSenseSwitch to refresh the text and buttons.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.ComponentModel;
using Microsoft.Phone.Controls;
using System.Windows.Documents;
using System.Text.RegularExpressions;
using System.Windows.Media;
using System.Windows.Markup;
using System.IO.IsolatedStorage;
using ScreenSizeSupport;
using Microsoft.Xna.Framework.GamerServices;
using SenseSettings.Resources;
using System.Threading.Tasks;
using System.Windows.Threading;
using MarketplaceUpdate;
using Nokia.DeviceToolkit.WinPRT;
using System.Windows.Input;
using Windows.System;

namespace SenseSettings
{
    public partial class MainPage : PhoneApplicationPage
    {
        /// <summary>
        /// Interval in milliseconds for the clear-button timer, passed to
        /// TimeSpan.FromMilliseconds.
        /// </summary>
        private const int ONE_SECOND = 1000;
        /// <summary>
        /// Null whenever RPC setup failed or threw; every use below checks for null first and
        /// treats a null interface as "off" or "failed".
        /// </summary>
        private SenseInternalPRT.SenseInterface _senseAPI;
        /// <summary>
        /// Set by the hardware back key and reset only in OnNavigatedFrom; while it is true, popups
        /// may be dismissed without a button result.
        /// </summary>
        private bool _backKeyPressed;
        /// <summary>
        /// Mirrors the stored DataCollectionAccepted setting; when true, checking the switch
        /// enables collection without showing the consent popup.
        /// </summary>
        private bool _dataCollectionAccepted;
        /// <summary>
        /// Static, so it is shared by every page instance; each dialog method sets it to true
        /// before its loop condition is tested.
        /// </summary>
        private static bool _showingDialog;
        /// <summary>
        /// Created only after RPC setup succeeds, so it stays null when the constructor's catch
        /// block runs.
        /// </summary>
        private DispatcherTimer _dispatcherTimer;
        #region Constructor
        // Constructor
        public MainPage()
        {
            // Must run first so that SenseSwitch, the zoom controls and the other named elements
            // exist before the code below uses them.
            InitializeComponent();
            try
            {
                // Create the RPC interface
                _senseAPI = new SenseInternalPRT.SenseInterface();
                // A result of zero means success; any other value leads to the throw below.
                uint result = _senseAPI.InitializeRPC();

                if (result != 0)
                {
                    // Cleared before throwing so that later methods see no interface and skip
                    // every API call.
                    _senseAPI = null;
                    // Thrown only to reach the catch block below, which hides the switch and logs
                    // the message.
                    throw new System.Exception("Failed to initialize Sense RPC interface");
                }
                // Runs only when RPC setup succeeds, because a failure jumps straight to the catch
                // block.
                UpdateZoomFactor();

                _dispatcherTimer = new DispatcherTimer();
                App.AnalyticsUserLog("Motion data initialization success");
            }
#pragma warning disable 168
            catch (System.Exception error1)
#pragma warning restore 168
            {
                // With the switch collapsed, the user has no control that could call the missing
                // interface.
                SenseSwitch.Visibility = Visibility.Collapsed;
                Logging.LogError(error1.Message);
                App.AnalyticsUserLog("Motion data initialization failed");
            }
        }

        //For 800*480 solution
        private void UpdateZoomFactor()
        {
            // The scale factor is read before normalizing; only values above 1 change the layout.
            double scaleFactor = DisplayInformationEx.Default.AbsoluteScaleFactorBeforeNormalizing;
            // Example: a factor of 1.5 sets both zoom factors to 1.5, while a factor of 1 or less
            // leaves the values from the XAML unchanged.
            if (scaleFactor > 1)
            {
                // Each named element is checked for null on its own, so one missing element does
                // not stop the other from being scaled.
                if (ZoomFactorHeader != null)
                {
                    ZoomFactorHeader.ZoomFactor = scaleFactor;
                }
                if (ZoomFactorBody != null)
                {
                    ZoomFactorBody.ZoomFactor = scaleFactor;
                }
            }
        }
        #endregion
        #region Methods
        // Updates UI to show the latest statuses.
        private void UpdateSenseSwitch()
        {
            // Stays false when the interface is null, so the page then shows the "off" text.
            bool apiState = false;

            if (_senseAPI != null)
            {
                // The text is chosen from the state the API reports, not from the switch, so the
                // text still matches the API when an API call has failed.
                _senseAPI.GetAPIState(out apiState);
            }

            if (apiState)
            {
                IntroText.Text = AppResources.NLSenseSDKMotionDataOnInfoText;
                SenseSwitch.Content = AppResources.NLSenseSDKToggleButtonOnText;
            }
            else
            {
                IntroText.Text = AppResources.NLSenseSDKMotionDataOffInfoText;
                SenseSwitch.Content = AppResources.NLSenseSDKToggleButtonOffText;
            }

            // The clear button follows the cached-data flag, not the API state.
            ClearBtn.IsEnabled = _cacheDataAvailable;

            Logging.LogInfo("Motion data switch updated to " + apiState.ToString());
        }

        // Click handler for the Sense switch (checked).
        private void SenseSwitch_Checked(object sender, RoutedEventArgs e)
        {
            // The switch can become checked in code as well as by a tap, so the handler asks the
            // API for the real state before it prompts.
            bool apiState = false;

            if (_senseAPI != null)
            {
                _senseAPI.GetAPIState(out apiState);
            }

            // Enabled before the state check, so it is also enabled when the API is already on.
            ClearBtn.IsEnabled = true;

            // When the API already reports on, nothing more happens; this stops
            // AllowPopupConfirm_Click's own IsChecked = true, or TurnOffPopupCancel_Click, from
            // prompting again.
            if (!apiState)
            {
                if (!_dataCollectionAccepted)
                {
                    // Data collection has not been accepted yet. Prompt the user to accept it.
                    CreateAllowPopup();
                }
                else
                {
                    // Data collection has been accepted already. Enable Sense with no prompts.
                    AllowPopupConfirm_Click();
                }
            }
        }

        //Creates allow popup
        private void CreateAllowPopup()
        {
            // Split text by {0}, which is the manufacturer name.
            string[] part1and2 = null;
            // The pattern matches the literal marker "{0}". Example: for "A{0}B{1}C" the split
            // gives "A" and "B{1}C", and "A" becomes the text before the first link.
            part1and2 = Regex.Split(AppResources.NLSenseSDKConsentInfoText, @"\{0}");
            string allowPopup1 = string.Empty;
            // If the marker is missing or appears more than once, the first part stays empty.
            if (part1and2.Length == 2)
            {
                allowPopup1 = part1and2[0];
            }

            // Split text by {1} and {2}, which are the hyperlinks
            string[] part2and3 = null;
            string allowPopup2 = string.Empty;
            string allowPopup3 = string.Empty;
            // The second split uses the text after the "{0}" marker. In the example, "B{1}C" gives
            // "B", which goes between the two links, and "C", which goes after the second link.
            part2and3 = Regex.Split(part1and2[1], @"\{1}");
            if (part2and3.Length == 2)
            {
                allowPopup2 = part2and3[0];
                allowPopup3 = part2and3[1];
            }
            else
            {
                // With no single "{1}" marker, everything after "{0}" goes before the second link
                // and the last run stays empty.
                allowPopup2 = part2and3[0];
            }

            // Runs 1 to 3 hold the text pieces that go around the two hyperlinks in the consent
            // paragraph.
            Run allowPopupMessageRun1 = new Run { Text = allowPopup1 };
            Run allowPopupMessageRun2 = new Run { Text = allowPopup2 };
            Run allowPopupMessageRun3 = new Run { Text = allowPopup3 };

            /* HYPERLINKS START */
            Hyperlink allowPopupMessageLinkRun1 = new Hyperlink
            {
                NavigateUri = new Uri("http://www.vendor.example/mmo-privacypolicy"),
                TargetName = "_blank"
            };
            // The link text comes from localized resources, while the target address is fixed in
            // code.
            allowPopupMessageLinkRun1.Inlines.Add(AppResources.NLSenseSDKPrivacyPolicyLinkText);
            Hyperlink allowPopupMessageLinkRun2 = new Hyperlink
            {
                NavigateUri = new Uri("http://www.vendor.example/mmo-serviceterms"),
                TargetName = "_blank"
            };
            allowPopupMessageLinkRun2.Inlines.Add(AppResources.NLSenseSDKServiceTermsLinkText);

            /* The second paragraph for AllowPopup: Consent */
            Paragraph allowPopupParagraph2 = new Paragraph();
            // The order of the inlines rebuilds the resource sentence: the text pieces are
            // separated by the privacy policy link and the service terms link.
            allowPopupParagraph2.Inlines.Add(allowPopupMessageRun1);
            allowPopupParagraph2.Inlines.Add(allowPopupMessageLinkRun1);
            allowPopupParagraph2.Inlines.Add(allowPopupMessageRun2);
            allowPopupParagraph2.Inlines.Add(allowPopupMessageLinkRun2);
            allowPopupParagraph2.Inlines.Add(allowPopupMessageRun3);
            // The two line breaks leave a blank gap before the "more information" paragraph, which
            // is added to the same rich text box.
            allowPopupParagraph2.Inlines.Add(new LineBreak());
            allowPopupParagraph2.Inlines.Add(new LineBreak());
            // Assign the paragraph to a rich text box Blocks collection. 
            RichTextBox allowPopupMessageRichText = new RichTextBox { FontSize = 20, FontFamily = new FontFamily("Seqoe UI"), FontWeight = FontWeights.Normal, Margin = new Thickness(0, 52, 0, 0) };
            // This rich text box gets two paragraphs: the consent text with its links, then the
            // "more information" link.
            allowPopupMessageRichText.Blocks.Add(allowPopupParagraph2);

            /* The third paragraph for AllowPopup: More information */
            Hyperlink allowPopupMessageLinkRun3 = new Hyperlink
            {
                NavigateUri = new Uri("http://www.vendor.example/motion-data"),
                TargetName = "_blank"
            };
            // The third link stands alone in its own paragraph under the consent text.
            allowPopupMessageLinkRun3.Inlines.Add(AppResources.NLSenseSDKMoreInformationLinkText);
            Paragraph allowPopupParagraph3 = new Paragraph();
            allowPopupParagraph3.Inlines.Add(allowPopupMessageLinkRun3);
            // Assign to Blocks collection
            allowPopupMessageRichText.Blocks.Add(allowPopupParagraph3);

            //Assign fixed infomationtext into stackpanel
            StackPanel allowPopupStack = new StackPanel() { Orientation = System.Windows.Controls.Orientation.Vertical };
            // The fixed information text goes above the consent text, because the stack adds
            // children from top to bottom.
            RichTextBox allowPopupInfoRichText = new RichTextBox { FontSize = 22.667, FontFamily = new FontFamily("Seqoe UI"), FontWeight = FontWeights.Normal, Margin = new Thickness(0, 23, 0, 0) };
            Paragraph allowPopupParagraph4 = new Paragraph();
            allowPopupParagraph4.Inlines.Add(new Run { Text = AppResources.NLSenseSDKConsentEnablingMotionDataInfoText });
            allowPopupInfoRichText.Blocks.Add(allowPopupParagraph4);
            allowPopupStack.Children.Add(allowPopupInfoRichText);
            allowPopupStack.Children.Add(allowPopupMessageRichText);

            // MaxHeight caps the popup content at 550, so longer translations scroll inside the
            // message box and don't grow it.
            ScrollViewer allowPopupMessageScroll = new ScrollViewer { Content = allowPopupStack, MaxHeight = 550 };
            CustomMessageBox allowPopup = new CustomMessageBox
            {
                Caption = AppResources.NLSenseSDKConsentTitleText,
                Content = allowPopupMessageScroll,
                LeftButtonContent = AppResources.NLSenseSDKAcceptButtonText,
                RightButtonContent = AppResources.NLSenseSDKDeclineButtonText
            };

            // Depending on OS language Canceling by BackKey is not possible
            // -> Override with own handling (no function at this time)
            allowPopup.FlowDirection = (FlowDirection)Enum.Parse(typeof(FlowDirection), AppResources.ResourceFlowDirection);
            // Flow direction and language both come from resources, so right-to-left languages lay
            // out the popup the same way as the page.
            allowPopup.Language = XmlLanguage.GetLanguage(AppResources.ResourceLanguage);

            // Tilteffect
            TiltEffect.SetIsTiltEnabled(allowPopupMessageLinkRun1, true);
            // Tilt is turned on for the first two links only; the "more information" link doesn't
            // get it.
            TiltEffect.SetIsTiltEnabled(allowPopupMessageLinkRun2, true);

            // A dismissal with no button result is cancelled unless the back key has been pressed,
            // so taps outside the popup can't close it.
            allowPopup.Dismissing += (s2, e2) =>
            {
                if ((e2.Result == CustomMessageBoxResult.None) && (_backKeyPressed == false))
                {
                    e2.Cancel = true;
                }
            };

            // Closing without a button, which is possible only after a back key press, is handled
            // as a decline, so the switch goes back to unchecked.
            allowPopup.Dismissed += (s1, e1) =>
            {
                switch (e1.Result)
                {
                    case CustomMessageBoxResult.LeftButton:
                        AllowPopupConfirm_Click();
                        break;
                    case CustomMessageBoxResult.RightButton:
                        AllowPopupCancel_Click();
                        break;
                    case CustomMessageBoxResult.None:
                        AllowPopupCancel_Click();
                        break;
                    default:
                        break;
                }
            };
            // The call returns at once; the consent result comes back later through the Dismissed
            // handler.
            allowPopup.Show();
        }
        //back hardware key
        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            base.OnBackKeyPress(e);

            // Set after the base call; the flag stays true until the page is navigated away from,
            // so any later popup on this page can then be closed by back key.
            _backKeyPressed = true;
        }
        //Creates turn off popup
        private void CreateTurnOffPopup()
        {
            //Creates turnoffpopup
            CustomMessageBox turnOffPopup = new CustomMessageBox
            {
                Caption = AppResources.NLSenseSDKTurnOffDialogTitleText,
                Message = AppResources.NLSenseSDKTurnOffDialogInfoText,
                LeftButtonContent = AppResources.NLSenseSDKOkButtonText,
                RightButtonContent = AppResources.NLSenseSDKCancelButtonText
            };
            //Depending on OS language Canceling by BackKey is not possible 
            //-> Override with own handling (no function at this time)
            turnOffPopup.FlowDirection = (FlowDirection)Enum.Parse(typeof(FlowDirection), AppResources.ResourceFlowDirection); 
            // Uses the same localization and back-key rules as the consent popup; its text is a
            // plain Message rather than built rich text.
            turnOffPopup.Language = XmlLanguage.GetLanguage(AppResources.ResourceLanguage);
            turnOffPopup.FontSize = 18;
            turnOffPopup.FontFamily = new FontFamily("Seqoe UI");
            turnOffPopup.FontWeight = FontWeights.Normal;

            // A dismissal with no button is blocked unless the back key was pressed, the same rule
            // as in the consent popup.
            turnOffPopup.Dismissing += (s2, e2) =>
            {
                if ((e2.Result == CustomMessageBoxResult.None) && (_backKeyPressed == false))
                {
                    e2.Cancel = true;
                }
            };

            // Closing with no button counts as cancel, which puts the switch back to checked.
            turnOffPopup.Dismissed += (s1, e1) =>
            {
                switch (e1.Result)
                {
                    case CustomMessageBoxResult.LeftButton:
                        // The left button is OK, which turns collection off.
                        TurnOffPopupConfirm_Click();
                        break;
                    case CustomMessageBoxResult.RightButton:
                        TurnOffPopupCancel_Click();
                        break;
                    case CustomMessageBoxResult.None:
                        TurnOffPopupCancel_Click();
                        break;
                    default:
                        break;
                }
            };
            // The call returns at once, and the result comes back later through Dismissed.
            turnOffPopup.Show();
        }

        /// <summary>
        /// Shown from the clear button; the user's choice comes back later through the Dismissed
        /// handler.
        /// </summary>
        public void CreateClearPopup()
        {

            //Creates clear popup
            CustomMessageBox clearPopup = new CustomMessageBox
            {
                Caption = AppResources.NLSenseSDKClearMotionDataDialogTitleText,
                Message = AppResources.NLSenseSDKClearMotionDataDialogText,
                LeftButtonContent = AppResources.NLSenseSDKOkButtonText,
                RightButtonContent = AppResources.NLSenseSDKCancelButtonText
            };
            //Depending on OS language Canceling by BackKey is not possible 
            //-> Override with own handling (no function at this time)
            clearPopup.FlowDirection = (FlowDirection)Enum.Parse(typeof(FlowDirection), AppResources.ResourceFlowDirection);
            // Uses the same localization and font settings as the turn-off popup.
            clearPopup.Language = XmlLanguage.GetLanguage(AppResources.ResourceLanguage);
            clearPopup.FontSize = 18;
            clearPopup.FontFamily = new FontFamily("Seqoe UI");
            clearPopup.FontWeight = FontWeights.Normal;

            // A dismissal with no button is blocked unless the back key was pressed, the same rule
            // as in the other popups.
            clearPopup.Dismissing += (s2, e2) =>
            {
                if ((e2.Result == CustomMessageBoxResult.None) && (_backKeyPressed == false))
                {
                    e2.Cancel = true;
                }
            };

            // Unlike the other popups, closing without a button calls no handler, so the data is
            // kept and the clear button stays as it was.
            clearPopup.Dismissed += (s1, e1) =>
            {
                switch (e1.Result)
                {
                    case CustomMessageBoxResult.LeftButton:
                        ClearPopupConfirm_Click();
                        break;
                    case CustomMessageBoxResult.RightButton:
                        ClearPopupCancel_Click();
                        break;
                    case CustomMessageBoxResult.None:
                        break;
                    default:
                        break;
                }
            };
            clearPopup.Show();
            
            
        }

        // Click handler for the Sense switch (unchecked).
        private void SenseSwitch_Unchecked(object sender, RoutedEventArgs e)
        {
            // Asks the API for the real state so that unchecking in code after a decline, or after
            // a failed enable, doesn't open the turn-off popup.
            bool apiState = false;

            if (_senseAPI != null)
            {
                _senseAPI.GetAPIState(out apiState);
            }

            if (apiState)
            {
                // The switch stays unchecked while this popup is open; TurnOffPopupCancel_Click
                // checks it again if the user cancels.
                CreateTurnOffPopup();
            }
        }

        // Click handler for the allow popup (allow selected).
        private void AllowPopupConfirm_Click()
        {
            // The API returns zero on success; a null interface counts as failure.
            bool apiUpdated = (_senseAPI != null) ? ((_senseAPI.SetAPIState(true) == 0) ? true : false) : false;

            /* If API state change was successful, save to local state in application settings:
            * DataCollectionAccepted indicates that the user has given consent to data collection.
            * CacheDataAvailable indicates that data collection has resulted in at least some
            * data being saved to disk (data collection has been on for some amount of time).
            */
            if (apiUpdated == true)
            {
                // Both flags are written only after the API has been enabled, so a failed enable
                // records neither consent nor cached data.
                IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;

                // Either way both keys end up true; Add is used only for a key that doesn't exist
                // yet.
                if (!settings.Contains("DataCollectionAccepted"))
                {
                    settings.Add("DataCollectionAccepted", true);
                    if (IsolatedStorageSettings.ApplicationSettings.Contains("CacheDataAvailable"))
                    {
                        settings["CacheDataAvailable"] = true;
                    }
                    else
                    {
                        settings.Add("CacheDataAvailable", true);
                    }
                }

                else
                {
                    settings["DataCollectionAccepted"] = true;
                    if (IsolatedStorageSettings.ApplicationSettings.Contains("CacheDataAvailable"))
                    {
                        settings["CacheDataAvailable"] = true;
                    }
                    else
                    {
                        settings.Add("CacheDataAvailable", true);
                    }
                }
                // Save writes the flags to disk, so the next navigation to the page reads them
                // back in OnNavigatedTo.
                settings.Save();

                // The fields are updated together with storage, so a later check of the switch
                // skips the consent popup.
                _dataCollectionAccepted = true;
                _cacheDataAvailable = true;
                // Checking the switch in code may raise Checked again, but that handler now sees
                // the API as on and does nothing more.
                SenseSwitch.IsChecked = true;
				//Logging info
                Logging.LogInfo("Motion data enabled");
                App.AnalyticsUserLog("Motion data enabled");
            }
            else
            {
				//Logging info
                Logging.LogError("Enable motion data failed");
                App.AnalyticsUserLog("Enabled motion data failed");
            }

            // Runs after both success and failure, so the text always shows the state the API
            // reports.
            UpdateSenseSwitch();
        }

        // Click handler for the allow popup (allow not selected).
        private void AllowPopupCancel_Click()
        {
            // Unchecking raises Unchecked, and that handler sees the API as off, so no turn-off
            // popup appears.
            SenseSwitch.IsChecked = false;
            UpdateSenseSwitch();
            Logging.LogInfo("Motion data collection declined");
            App.AnalyticsUserLog("Motion data collection declined");
        }

        // Click handler for the turn off popup (turn off confirmed).
        private void TurnOffPopupConfirm_Click()
        {

            // The API returns zero on success; a null interface or a non-zero result only logs a
            // failure.
            bool apiUpdated = (_senseAPI != null) ? ((_senseAPI.SetAPIState(false) == 0) ? true : false) : false;

            if (apiUpdated == true)
            {
                Logging.LogInfo("Motion data disabled");
                App.AnalyticsUserLog("Motion data disabled");
            }
            else
            {
                //Logging info
                Logging.LogError("Disable motion data failed");
                App.AnalyticsUserLog("Disable motion data failed");
            }

            // The switch is unchecked even when the API call failed; UpdateSenseSwitch below then
            // sets the text from what the API reports.
            SenseSwitch.IsChecked = false;

            UpdateSenseSwitch();
        }

        //Clear/delete data
        private void DeleteMotionData()
        {
            // The API returns zero when the stored data is cleared; a null interface counts as
            // failure.
            bool clearSuccessful = (_senseAPI != null) ? ((_senseAPI.ClearMotionData() == 0) ? true : false) : false;

            if (clearSuccessful == true)
            {
                //Logging info
                Logging.LogInfo("Motion data deleted");
                App.AnalyticsUserLog("Motion data cleared");
            }
            else
            {
                //Logging info
                Logging.LogError("Motion data delete failed");
                App.AnalyticsUserLog("Motion data delete failed");
            }
        }

        // Click handler for the turn off popup (turn off cancelled).
        private void TurnOffPopupCancel_Click()
        {
            // Checking the switch again raises Checked, but the API still reports on, so the
            // consent popup doesn't appear.
            SenseSwitch.IsChecked = true;
            UpdateSenseSwitch();
            Logging.LogInfo("Motion data clearing cancelled");
        }

        #endregion Methods

        #region Callbacks
        // Attempt to update, initialize when we navigate to the page.
        protected override async void OnNavigatedTo(NavigationEventArgs e)
        {
            // The method is async void, so the navigation framework doesn't wait for the service
            // update and the state loading that follow.
            base.OnNavigatedTo(e);

            // The service update is handled before the page reads the API state; the returned
            // status isn't used here.
            await HandleServiceMarketplaceUpdate();

            try
            {
                bool apiState = false;
                if (_senseAPI != null)
                {
                    // The switch is set from the real API state, which raises Checked or
                    // Unchecked; both handlers see the API state and open no popup on this path.
                    _senseAPI.GetAPIState(out apiState);
                }

                SenseSwitch.IsChecked = apiState;

                // A missing consent key leaves the field false, so the next check of the switch
                // shows the consent popup.
                if (IsolatedStorageSettings.ApplicationSettings.Contains("DataCollectionAccepted"))
                {
                    _dataCollectionAccepted = (bool)IsolatedStorageSettings.ApplicationSettings["DataCollectionAccepted"];
                }
                // A stored cached-data value is used as it is, so a false value written after
                // clearing keeps the clear button disabled.
                if (IsolatedStorageSettings.ApplicationSettings.Contains("CacheDataAvailable"))
                {
                    _cacheDataAvailable = (bool)IsolatedStorageSettings.ApplicationSettings["CacheDataAvailable"];
                }
                else
                {
                    // When the key is missing it is created as true and saved, so the clear button
                    // starts enabled.
                    IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
                    if (!settings.Contains("CacheDataAvailable"))
                    {
                        settings.Add("CacheDataAvailable", true);

                    }
                    else
                    {
                        settings["CacheDataAvailable"] = true;
                    }
                    settings.Save();
                    _cacheDataAvailable = true;
                }
                // Runs after both flags are loaded, because the clear button state depends on
                // _cacheDataAvailable.
                UpdateSenseSwitch();

                // Runs only when no exception occurred before it.
                App.CurrentScreen = App.MainPageScreen;

            }
#pragma warning disable 168
            catch (System.Exception ex)
#pragma warning restore 168
            {
                // prevent a crash for exceptions occurring here
            }
            finally
            {
                // The finally block records the page view whether or not loading the state threw;
                // it logs a separate note when analytics isn't initialized.
                if (Nokia.Analytics.AnalyticsContext.IsInitialized)
                {
                    Nokia.Analytics.UserTaskLogger.RecordEvent("UI_START", new Nokia.Analytics.DataField("MainPageOnNavigatedTo", "Goes to MainPage Navigation"));
                    App.AnalyticsUserLog("ViewMainPageNavigation");
                }
                else
                {
                    App.AnalyticsUserLog("analyticsUserTask_Can't Execute");
                }
            }
        }

        private async Task<MarketplaceUpdateStatus> HandleServiceMarketplaceUpdate()
        {
            // Exceptions from the update call are swallowed, so IsUpdated keeps the value it had
            // before the call.
            MarketplaceUpdateStatus status = new MarketplaceUpdateStatus();
            try
            {
                // Returns whether a service update was applied; only then is the user asked to
                // restart.
                status.IsUpdated = ServiceUpdater.ProcessServiceUpdates();
            }
            catch (Exception)
            {
            }

            if (status.IsUpdated)
            {
                // Utils.IsGDR3 decides between a prompt that can reboot the device and one that
                // only asks the user to restart manually.
                if (Utils.IsGDR3())
                {
                    //gdr3       
                    status.IsRestartRequired = await ShowRebootPrompt();
                }
                else
                {
                    //pre-gdr3                    
                    ShowRebootManuallyPrompt();
                }
            }

            // Callers get the result without any exceptions from this method's own update call.
            return status;
        }
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            // Resets the back key flag, so popups shown after the page opens again block dismissal
            // without a button.
            _backKeyPressed = false;
        }

        #endregion

        /// <summary>
        /// Static, so it is shared by every page instance; it is set only while it still holds
        /// DateTime.MinValue.
        /// </summary>
        private static DateTime EndTime { get; set; }

        /// <summary>
        /// The timer is set up only when the switch is checked; the clear popup is shown in every
        /// case.
        /// </summary>
        private void ClearButton_Click(object sender, RoutedEventArgs e)
        {
            // The null check covers the case where RPC setup failed and the timer was never
            // created.
            if (SenseSwitch.IsChecked == true && SenseSwitch.IsChecked.HasValue && _dispatcherTimer != null)
            {
                _dispatcherTimer.Tick += _dispatcherTimer_Tick;
                _dispatcherTimer.Interval = TimeSpan.FromMilliseconds(ONE_SECOND);

                // EndTime is set from timeSpan, which starts at zero; example: on the first click
                // EndTime equals the current time, so the first tick after the timer starts stops
                // it.
                if (EndTime == DateTime.MinValue)
                {
                    EndTime = DateTime.Now + timeSpan;
                }
            }

            // The popup opens whatever the switch state; its Dismissed handler calls
            // ClearPopupConfirm_Click or ClearPopupCancel_Click.
            CreateClearPopup();
        }

        /// <summary>
        /// Written by each timer tick with the whole seconds left until EndTime, and read when
        /// EndTime is first set.
        /// </summary>
        private TimeSpan timeSpan
        {
            get;
            set;
        }

        /// <summary>
        /// Loaded from settings in OnNavigatedTo and set to true by AllowPopupConfirm_Click;
        /// UpdateSenseSwitch copies it to the clear button.
        /// </summary>
        private bool _cacheDataAvailable;

        /// <summary>
        /// Each tick measures the time left until EndTime. Example: 2.7 seconds left gives timeSpan
        /// = 2 seconds, and zero or less stops the timer and enables the clear button again.
        /// </summary>
        private void _dispatcherTimer_Tick(object sender, EventArgs e)
        {
            TimeSpan ts = EndTime - DateTime.Now;
            // The cast drops the fraction, so 0.9 seconds left is stored as zero while the timer
            // keeps running until the next tick.
            int seconds = (int)ts.TotalSeconds;
            timeSpan = TimeSpan.FromSeconds(seconds);

            // The test uses the exact difference, not the truncated seconds.
            if (ts.TotalSeconds <= 0)
            {
                // Stopping here ends the ticks until the next confirmed clear starts the timer
                // again.
                _dispatcherTimer.Stop();
                ClearBtn.IsEnabled = true;
            }
        }

        private void ClearPopupConfirm_Click()
        {
            // Disabled before the delete, so the button can't be pressed again while the clear is
            // done and waited on.
            ClearBtn.IsEnabled = false;
            DeleteMotionData();

            // While collection is on, the timer enables the button again once EndTime has passed.
            if (SenseSwitch.IsChecked == true && SenseSwitch.IsChecked.HasValue)
            {
                // Starts ticking once a second with the interval set in ClearButton_Click.
                _dispatcherTimer.Start();
            }
            else
            {
                // With collection off, no new data will build up, so the flag is stored as false
                // and the button stays disabled after later navigations.
                IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
                settings["CacheDataAvailable"] = false;
                settings.Save();
            }
        }

        /// <summary>
        /// Cancelling changes nothing; the clear button stays as it was.
        /// </summary>
        private void ClearPopupCancel_Click()
        {
        }

        /// <summary>
        /// Shows an error message box with a single close button.
        /// </summary>
        private async void ShowServiceUpdateFailedDialog()
        {
            do
            {
                // The flag is set before the loop condition is tested, so the body runs one time.
                _showingDialog = true;

                await MessageBoxExtensions.ShowMessageBoxAsync(
                        AppResources.NwwpDisplaytouchsettingsServiceInstallFailedTitle,
                        AppResources.NLSensorCoreSDKWentWrongInfoText,
                        new[] { AppResources.NwwpDisplaytouchsettingsCloseButton },
                        MessageBoxIcon.Error);
            }
            while (!_showingDialog);
        }
        /// <summary>
        /// Used when Utils.IsGDR3 reports false; the button the user picks is not read.
        /// </summary>
        private async void ShowRebootManuallyPrompt()
        {
            // The flag is set before the condition is tested, so the message box is shown once.
            do
            {
                _showingDialog = true;
                await MessageBoxExtensions.ShowMessageBoxAsync(
                       AppResources.NwwpDisplaytouchsettingsRestartTitle,
                       AppResources.NLSensorCoreSDKRestartInfoText,
                       new[] { AppResources.NwwpDisplaytouchsettingRestartButton, AppResources.NwwpDisplaytouchsettingLaterButton },
                       MessageBoxIcon.Alert);
            }
            while (!_showingDialog);

        }

        /// <summary>
        /// Returns true only when the user picks the first button, which is the restart button, and
        /// the reboot call is reached.
        /// </summary>
        private async Task<bool> ShowRebootPrompt()
        {
            bool showRebootPage = false;
            try
            {
                // The device toolkit client is disposed when the using block ends, including when
                // an exception is thrown.
                using (var _client = new DeviceToolkitClient())
                {
                    int? selectedIndex = null;
                    // The loop body runs once, because the flag is set to true before the
                    // condition is tested.
                    do
                    {
                        _showingDialog = true;

                        selectedIndex = await MessageBoxExtensions.ShowMessageBoxAsync(
                            AppResources.NwwpDisplaytouchsettingsRestartTitle,
                            AppResources.NLSensorCoreSDKRestartInfoText,
                            new[] { AppResources.NwwpDisplaytouchsettingRestartButton, AppResources.NwwpDisplaytouchsettingLaterButton },
                            MessageBoxIcon.Alert);
                    }
                    while (!_showingDialog);

                    // Index 0 is the first entry of the button array, the restart button; "later"
                    // or no selection skips the reboot.
                    if (selectedIndex != null && selectedIndex == 0)
                    {
                        showRebootPage = true;
                        // The reboot is requested before the page moves to the reboot page.
                        _client.SystemReboot();
                        NavigationService.Navigate(new Uri("/RebootPage.xaml", UriKind.Relative));
                    }
                }
            }
            catch (Exception)
            {
            }

            // Any exception is swallowed; the result keeps whatever value it had when the
            // exception was thrown.
            return showRebootPage;
        }

        /// <summary>
        /// Opens the system location settings page through its settings URI scheme; the page itself
        /// doesn't wait for a result.
        /// </summary>
        private async void OnLocationStatusTapped(object sender, System.Windows.Input.GestureEventArgs e)
        {
            await Launcher.LaunchUriAsync(new Uri("ms-settings-location:"));
        }
    }
}
