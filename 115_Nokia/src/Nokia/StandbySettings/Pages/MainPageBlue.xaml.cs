/*
 * Settings page that reads the standby screen configuration from a shared API object, shows it in
 * pickers and toggles, and writes each user change straight back through SetStandbyScreenSettings.
 * OnNavigatedTo creates the API once, then checks for and applies service updates, which may end
 * in a reboot prompt. It then fetches the standby and lock screen settings into the two fields and
 * runs the once-only control initializers, followed by the per-visit ones. Handlers edit
 * _standbyScreenSettings in place and push the whole object, so they all share that one copy.
 * OnNavigatingFrom compares final control states with recorded initial values to report analytics
 * events.
 */
using LumiaStandbyScreen;
using Nokia.Analytics;
using Nokia.DeviceToolkit.WinPRT;
using Nokia.StandbySettings.Controls;
using StandbySettings.L10n.Resx;
using Nokia.StandbySettings.Model;
using StandbySettings.Util;
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Threading.Tasks;
using Windows.Phone.System.Power;
using Windows.System;
using Microsoft.Phone.Controls;

namespace Nokia.StandbySettings.Pages
{
    public partial class MainPageBlue : Microsoft.Phone.Controls.PhoneApplicationPage
    {
        /// <summary>
        /// Stored in the Tag of the two time controls so the shared NightModeTime_ValueChanged
        /// handler can tell whether the start or the end of night mode was edited.
        /// </summary>
        protected enum TimeType
        {
            DarkModeStart,
            DarkModeEnd
        };

        /// <summary>
        /// Opaque pure red, green and blue. NightModePicker_SelectionChanged writes these values as
        /// the night mode custom color, and InitializeNightMode compares the stored color against
        /// them. Changing one side without the other makes a stored color fall through to the
        /// fallback picker item.
        /// </summary>
        private static readonly System.Windows.Media.Color COLOR_NIGHT_MODE_RED = System.Windows.Media.Color.FromArgb(255, 255, 0, 0);
        private static readonly System.Windows.Media.Color COLOR_NIGHT_MODE_GREEN = System.Windows.Media.Color.FromArgb(255, 0, 255, 0);
        private static readonly System.Windows.Media.Color COLOR_NIGHT_MODE_BLUE = System.Windows.Media.Color.FromArgb(255, 0, 0, 255);
        /// <summary>
        /// Working copy of the service settings, replaced by GetStandbyScreenSettings in
        /// OnNavigatedTo. Every handler edits this object and writes all of it back, so a field
        /// changed anywhere is sent with the next write from any handler.
        /// </summary>
        private LumiaStandbyScreen.StandbyScreenSettings _standbyScreenSettings = new LumiaStandbyScreen.StandbyScreenSettings();
        /// <summary>
        /// System lock screen settings, re-read on each visit when the API supports them. They
        /// decide whether the lock-info, bottom-indicator and app-graphic toggles are enabled, and
        /// which app graphic provider is mirrored into the API.
        /// </summary>
        private LumiaStandbyScreen.LockScreenSettings _lockScreenSettings = new LumiaStandbyScreen.LockScreenSettings();
        /// <summary>
        /// Passed together with the application GUID when the API object is created in
        /// OnNavigatedTo.
        /// </summary>
        private const string API_AUTHENTICATION_TOKEN = "YOUR_API_AUTHENTICATION_TOKEN";
        /// <summary>
        /// Lower bound compared against Environment.OSVersion.Version.Build in IsGDR3; builds below
        /// it skip the service update check entirely.
        /// </summary>
        private const int GDR3_MINIMUM_AK_VERSION = 10491;
        /// <summary>
        /// Toggle states captured when each control is initialized; OnNavigatingFrom reports an
        /// analytics event only for toggles whose final state differs from these.
        /// </summary>
        private bool _initialDateMode = false;
        private bool _initialLockInfoStatusMode = false;
        private bool _initialBottomIndicatorsMode = false;
        private bool _initialAppGraphicMode = false;
        /// <summary>
        /// Recorded by InitializeAlwaysOnCharging only when the hardware light feature is
        /// supported; otherwise it keeps its false initial value.
        /// </summary>
        private bool _initialAlwaysOnChargingMode = false;
        /// <summary>
        /// Set once the once-only initializers have run. Returning to this page then only refreshes
        /// the lock-screen-dependent toggles, instead of re-adding picker items and re-subscribing
        /// the link handlers.
        /// </summary>
        private bool _isInitialized = false;
        /// <summary>
        /// True once the API object exists; cleared again when any later read in OnNavigatedTo
        /// throws, which skips all control initialization for that visit.
        /// </summary>
        private bool _initSucceeded = false;
        /// <summary>
        /// Makes HandleServiceMarketplaceUpdates run its check at most once per page instance.
        /// </summary>
        private bool _updatesChecked = false;
        /// <summary>
        /// Static flag shared by both dialog loops. It is set before a message box is shown and
        /// cleared by OnNavigatingFrom, so a dialog whose await finishes after the page navigated
        /// away is shown again.
        /// </summary>
        private static bool _showingDialog = false;


        /// <summary>
        /// Values carried by the night mode picker items; NightModePicker_SelectionChanged casts
        /// the chosen item's integer back to this enum. Scheduled is the single choice when the API
        /// lacks color support; the color and hide choices replace it when color is supported.
        /// </summary>
        private enum AppNightMode
        {
            Off = 0,
            Scheduled = 1,
            ScheduledRed = 2,
            ScheduledGreen = 3,
            ScheduledBlue = 4,
            ScheduledHide = 5
        }

        /// <summary>
        /// Wires localized headers and change handlers before any settings are loaded; the pickers
        /// have no items yet, since items are added in OnNavigatedTo once the API is available.
        /// </summary>
        public MainPageBlue()
        {
            InitializeComponent();

            ///////////////////////////////////////////////////// NightMode localization

            /// The text of the Scheduled mode options
            NightModeSelector.HeaderText = AppResources.NLGlance30NightModeTXT;

            /// Event Handler for the Selection changed event
            NightModeSelector.SelectionChanged += new CustomMultiValueControl.SelectionChangedDelegate(NightModePicker_SelectionChanged);
            // Applied once to both pickers' inner list controls, right after InitializeComponent
            // has created them.
            ListPickerFixer.RectifyListPickerScrollViewerBehavior(NightModeSelector.MultiValue);
            ListPickerFixer.RectifyListPickerScrollViewerBehavior(StandbyScreenModeList.MultiValue);

            ///////////////////////////////////////////////////// StandbyScreenMode localization

            /// The text of the GlanceMode options
            StandbyScreenModeList.HeaderText = AppResources.NLGlance30GlanceScreenText;

            /// Event Handler for the Selection changed event
            StandbyScreenModeList.SelectionChanged += new CustomMultiValueControl.SelectionChangedDelegate(GlanceModePicker_SelectionChanged);
            ///////////////////////////////////////////////////// StartTime localization

            /// Text to be displayed on the OK button of the native Time Page
            Microsoft.Phone.Controls.TimePickerPage.DoneButtonText = AppResources.NLGlance30AppBarDoneTXT;

            /// Text to be displayed on the Cancel button of the native Time Page
            Microsoft.Phone.Controls.TimePickerPage.CancelButtonText = AppResources.NLGlance30AppBarCancelTXT;

            ///The title of the Time Page for choosing night mode start time
            StartTime.HeaderText = AppResources.NwwpDisplaytouchsettingsStartTimeText;
            // The tag identifies this control to NightModeTime_ValueChanged, which casts it back
            // to TimeType to choose the start fields.
            this.StartTime.Tag = TimeType.DarkModeStart;
            // TimePickerPage.PageTitle is static and shared by both time controls, so each control
            // sets its own title when it gains focus, before the picker page opens.
            this.StartTime.GotFocus += (object o, System.Windows.RoutedEventArgs e) =>
            {
                Microsoft.Phone.Controls.TimePickerPage.PageTitle = AppResources.NLGlance30StartTXT;
            };
            /// Event Handler for the value changed event
            StartTime.ValueChanged += new CustomTimeValueControl.TimeValueChangedDelegate(NightModeTime_ValueChanged);
            // Follows the root frame so the time text lays out right-to-left under right-to-left
            // languages.
            StartTime.TimeValue.FlowDirection = App.RootFrame.FlowDirection;

            ///////////////////////////////////////////////////// EndTime localization

            /// The title of the Time Page for choosing night mode end time
            EndTime.HeaderText = AppResources.NwwpDisplaytouchsettingsEndTimeText;
            this.EndTime.Tag = TimeType.DarkModeEnd;
            this.EndTime.GotFocus += (object o, System.Windows.RoutedEventArgs e) =>
            {
                Microsoft.Phone.Controls.TimePickerPage.PageTitle = AppResources.NLGlance30EndTXT;
            };

            /// Event Handler for the value changed event
            EndTime.ValueChanged += new CustomTimeValueControl.TimeValueChangedDelegate(NightModeTime_ValueChanged);
            EndTime.TimeValue.FlowDirection = App.RootFrame.FlowDirection;

            // Runs in the constructor, so the zoom is fixed for the page's lifetime and is not
            // recomputed on later visits.
            ResizeElements();
        }

        /// <summary>
        /// Remembers the last mode that was not Off under the GlanceActiveMode key. An Off mode
        /// leaves the stored value untouched, so the key keeps the most recent active mode.
        /// </summary>
        private void StoreGlanceActiveMode()
        {
            /// Mode values MUST always be different than StandbyScreenMode.Off
            if (_standbyScreenSettings.Mode != StandbyScreenMode.Off)
            {
                IsolatedStorageSettings isolatedStore = IsolatedStorageSettings.ApplicationSettings;
                // Remove comes before Add because IsolatedStorageSettings.Add throws when the key
                // already exists; Remove on a missing key just returns false.
                isolatedStore.Remove("GlanceActiveMode");
                isolatedStore.Add("GlanceActiveMode", _standbyScreenSettings.Mode);
                // Save persists the dictionary right away rather than when the app closes.
                isolatedStore.Save();
            }
        }

        /// <summary>
        /// Disables all setting page controls.
        /// </summary>
        private void DisableControls()
        {
            // Collapsing the scroll viewer hides every setting control at once. Nothing in this
            // page makes it visible again, so the page stays empty for the rest of this instance.
            Logging.LogInfo("MainPage.DisableControls(): disabling setting controls.");
            GlanceScrollViewer.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Resizes page elements based on current resolution when necessary.
        /// </summary>
        private void ResizeElements()
        {
            // Only scale factors above 1 enlarge the two zoom containers; at 1 or below they keep
            // their XAML values. For example, a factor of 1.25 sets both ZoomFactor properties to
            // 1.25.
            double scale = ScreenSizeSupport.DisplayInformationEx.Default.AbsoluteScaleFactorBeforeNormalizing;

            if (scale > 1)
            {
                // The null checks let the method run even when a layout lacks one of the zoom
                // elements.
                if (ZoomFactor != null)
                {
                    ZoomFactor.ZoomFactor = scale;
                }
                if (ZoomFactorHeader != null)
                {
                    ZoomFactorHeader.ZoomFactor = scale;
                }
            }
        }

        /// <summary>
        /// Prompts the user to reboot the device.
        /// </summary>
        private async Task<bool> ShowRebootPrompt()
        {
            // The page is hidden before asking, so no setting can be changed while a reboot is
            // pending or after the user chooses to close the app.
            DisableControls();

            // Ends up true only when the user picked Restart; HandleServiceMarketplaceUpdates
            // stores it as WillReboot, and OnNavigatedTo stops when it is set.
            bool deviceRebootInvoked = false;

            using (var toolkitClient = new DeviceToolkitClient())
            {
                try
                {
                    int? res = null;
                    // Re-shows the prompt when OnNavigatingFrom cleared _showingDialog during the
                    // await; in the normal case the flag is still true and the loop body runs
                    // once.
                    do
                    {
                        _showingDialog = true;
                        res = await AppResources.NwwpDisplaytouchsettingsRestartTitle.ShowMessageBoxAsync(
                            AppResources.NwwpDisplaytouchsettingsRestartInfo,
                            new string[] {
                                    AppResources.NwwpDisplaytouchsettingRestartButton,
                                    AppResources.NwwpDisplaytouchsettingLaterButton },
                            Microsoft.Xna.Framework.GamerServices.MessageBoxIcon.Alert);

                    } while (!_showingDialog);

                    // Index 0 is Restart, the first string in the array: the device reboots and
                    // the page moves to RebootPage. Index 1 is Later, which terminates the app. A
                    // result with no value does neither, and the method returns false.
                    if (res.HasValue && res.Value == 0)
                    {
                        deviceRebootInvoked = true;
                        toolkitClient.SystemReboot();
                        NavigationService.Navigate(new Uri("/Pages/RebootPage.xaml", UriKind.Relative));
                    }
                    else if (res.HasValue && res.Value == 1)
                    {
                        /// User dismissed reboot, start closing the app.
                        System.Windows.Application.Current.Terminate();
                    }
                }
                catch (Exception x)
                {
                    // Errors from the dialog or the reboot call are logged and swallowed, and the
                    // method returns whatever the flag held at that point.
                    Logging.LogError("MainPage.ShowRebootPrompt(): failed to instantiate device toolkit", x);
                }
            }

            return deviceRebootInvoked;
        }

        /// <summary>
        /// async void, so callers cannot await it and carry on while the message box is open. It
        /// only informs the user and has no effect on the update result.
        /// </summary>
        private async void ShowServiceUpdateFailedDialog()
        {
            do
            {
                _showingDialog = true;
                await AppResources.NwwpDisplaytouchsettingsServiceInstallFailedTitle.ShowMessageBoxAsync(
                    AppResources.NLGlance30ServiceinstallFooterTXT,
                    new string[] { AppResources.NwwpDisplaytouchsettingsCloseButton },
                    Microsoft.Xna.Framework.GamerServices.MessageBoxIcon.Error);

            } while (!_showingDialog);
        }

        /// <summary>
        /// Updated is true when ProcessServiceUpdates reports an applied update. WillReboot is true
        /// only when the user then picked Restart in the reboot prompt.
        /// </summary>
        private struct MarketplaceUpdateResult
        {
            public bool Updated { get; set; }
            public bool WillReboot { get; set; }
        }

        /// <summary>
        /// Does work only on builds that pass IsGDR3 and only on the first call per page instance;
        /// otherwise it returns a result with both flags false.
        /// </summary>
        private async Task<MarketplaceUpdateResult> HandleServiceMarketplaceUpdates()
        {
            MarketplaceUpdateResult result = new MarketplaceUpdateResult()
            {
                Updated = false,
                WillReboot = false
            };

            /// Feature updates are only available in GDR3
            if (IsGDR3() && !_updatesChecked)
            {
                // Set before any work is done, so even a failed check is not retried on this page
                // instance.
                _updatesChecked = true;

                // Stays null, meaning no constraint, unless the panel qualifies for the HIDENSITY
                // constraint below.
                Dictionary<string, string> constraints = null;

                LumiaStandbyScreen.PanelProperties props = new LumiaStandbyScreen.PanelProperties();

                // Panel properties are read only when the API reports the feature; without it the
                // constraints stay null.
                if (App.StandbyScreenApi.IsFeatureSupported(LumiaStandbyScreen.APIFeature.PanelProperties))
                {
                    try
                    {
                        StandbyScreenReturnCode code = App.StandbyScreenApi.GetPanelProperties(ref props);
                        // A failing return code, or a zero or negative dimension, is only logged
                        // and leaves constraints null.
                        if (code == StandbyScreenReturnCode.Okay &&
                            props.PanelHeightMm > 0 &&
                            props.PanelWidthMm > 0)
                        {
                            // Diagonal in inches from the panel size in millimetres: dividing by
                            // 2.54 gives tenths of an inch, and dividing by 10 gives inches. For a
                            // 62 by 110 mm panel, sqrt(62² + 110²) ≈ 126.3 mm; 126.3 / 2.54 ≈
                            // 49.7, and / 10 ≈ 4.97 inches.
                            double inches = Math.Sqrt(Math.Pow(props.PanelWidthMm, 2) +
                                                            Math.Pow(props.PanelHeightMm, 2)) / 2.54 / 10;

                            // Only panels 720 or 1080 pixels wide and under 5.8 inches get the
                            // constraint. The 4.97 inch, 720 pixel example qualifies, while a 6
                            // inch 1080 pixel panel or a 768 pixel wide one does not.
                            if ((props.PanelWidthPixels == 720 || props.PanelWidthPixels == 1080) && (inches < 5.8))
                            {
                                constraints = new Dictionary<string, string>();
                                constraints.Add("HIDENSITY", "_hi");
                            }
                        }
                        else
                        {
                            Logging.LogError("MainPage.HandleServiceMarketplaceUpdates(): failed to get display panel properies, rc = " + code);
                        }
                    }
                    catch (Exception e)
                    {
                        Logging.LogError("MainPage.HandleServiceMarketplaceUpdates(): failed to get display panel properties", e);
                    }
                }

                try
                {
                    // Any exception leaves Updated false, so no reboot is offered. The failure
                    // dialog starts without being awaited, and the method returns at once.
                    result.Updated = MarketplaceUpdate.ServiceUpdater.ProcessServiceUpdates(constraints);
                }
                catch (Exception e)
                {
                    Logging.LogError("MainPage.HandleServiceMarketplaceUpdates(): Failed to process Glance feature updates", e);
                    ShowServiceUpdateFailedDialog();
                }

                if (result.Updated)
                {
                    Logging.LogInfo("MainPage.HandleServiceMarketplaceUpdates(): Glance feature updated.");
                    // The reboot prompt runs only after an update was applied; its answer tells
                    // OnNavigatedTo whether to stop initializing.
                    result.WillReboot = await ShowRebootPrompt();
                }
            }
            return result;
        }

        /// <summary>
        /// Handler for navigating to main page.
        /// Note: if this method is made awaitable, the calls to DisableControl() have to be revisited.
        /// </summary>
        protected override async void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            // async void override: the framework does not wait for it, so handlers and
            // OnNavigatingFrom can run while the awaits below are pending. That is why each dialog
            // loop rechecks _showingDialog.
            Logging.LogInfo("MainPage.OnNavigatedTo().");

            AppAnalytics.Instance.CurrentScreen = "MainPage";

            // The API object lives on App and outlives this page, so it is created only on the
            // first visit. Later visits reuse it and count as a successful init.
            if (App.StandbyScreenApi == null)
            {
                /// Initialize API.
                try
                {
                    // Construction can throw an incompatible-version, not-available or any other
                    // exception. Each is only logged, leaving _initSucceeded false so the controls
                    // are hidden below.
                    App.StandbyScreenApi
                     = new LumiaStandbyScreen.StandbyScreen(
                                LumiaStandbyScreen.StandbyScreen.GetCurrentApplicationGuid(),
                                API_AUTHENTICATION_TOKEN);

                    _initSucceeded = true;
                    Logging.LogInfo("MainPage.OnNavigatedTo(): Glance API initialization succeeded");
                }
                catch (LumiaStandbyScreen.StandbyScreenIncompatibleVersionException ex)
                {
                    Logging.LogError("MainPage.OnNavigatedTo(): Glance version incompatible", ex);
                }
                catch (LumiaStandbyScreen.StandbyScreenNotAvailableException ex)
                {
                    Logging.LogError("MainPage.OnNavigatedTo(): Glance not available", ex);
                }
                catch (Exception ex)
                {
                    Logging.LogError("MainPage.OnNavigatedTo(): Glance API initialization failed", ex);
                }

            }
            else
            {
                _initSucceeded = true;
            }

            if (!_initSucceeded)
            {   /// API init failed, disable controls.
                Logging.LogError("MainPage.OnNavigatedTo(): Glance API initialization failed, hiding controls");
                DisableControls();
                return;
            }

            // Must run before the settings are read: when the user accepts a reboot, the method
            // returns here and nothing else is initialized.
            MarketplaceUpdateResult updateResult = await HandleServiceMarketplaceUpdates();
            if (updateResult.WillReboot)
            {
                return;
            }

            // Retrieve Glance API version info to determine feature support.
            StandbyScreenReturnCode rc = 0;

            string version;

            try
            {
                // Any exception in this block clears _initSucceeded and so skips all control
                // initialization for this visit. That includes the Version constructor failing on
                // a non-numeric part.
                App.StandbyScreenApi.GetServiceVersion(out version);

                if (!string.IsNullOrWhiteSpace(version))
                {
                    string[] parts = System.Text.RegularExpressions.Regex.Split(version, "\\.|\\,");

                    if (parts.Length == 4)
                    {
                        Version serviceVersion = new Version(parts[0] + "." + parts[1] + "." + parts[2] + "." + parts[3]);

                        var availableUpdates = MarketplaceUpdate.ServiceUpdater.GetAvailableServiceUpdates(null);
                        // Exactly one available update that is newer than the running service
                        // triggers the reboot prompt. The method then returns whichever button was
                        // picked; zero or several updates skip this.
                        if (availableUpdates.Count == 1 && availableUpdates[0].ServiceVersion > serviceVersion)
                        {
                            await ShowRebootPrompt();
                            return;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                rc = StandbyScreenReturnCode.InternalError;
                _initSucceeded = false;
                Logging.LogError("MainPage.OnNavigatedTo(): retrieving Glance service version failed", ex);
            }

            if (rc != StandbyScreenReturnCode.Okay)
            {
                Logging.LogError("MainPage.OnNavigatedTo(): retrieving Glance service version failed. Return code:" + rc);
            }

            // Retrieve current settings
            rc = 0;

            try
            {
                // Replaces the working settings object that every handler later edits and writes
                // back.
                rc = App.StandbyScreenApi.GetStandbyScreenSettings(out _standbyScreenSettings);
            }
            catch (Exception ex)
            {
                rc = StandbyScreenReturnCode.InternalError;
                _initSucceeded = false;
                Logging.LogError("MainPage.OnNavigatedTo(): retrieving Glance settings failed", ex);
            }

            if (rc != StandbyScreenReturnCode.Okay)
            {
                Logging.LogError("MainPage.OnNavigatedTo(): retrieving Glance settings failed, disabling controls. Return code:" + rc);
                DisableControls();
            }

            // Retrieve system lock screen settings
            if (App.StandbyScreenApi.IsFeatureSupported(LumiaStandbyScreen.APIFeature.LockScreenSettings))
            {
                try
                {
                    // Fetched on every visit, so the lock-dependent toggles initialized below
                    // reflect changes made in the system lock screen settings since the last
                    // visit.
                    rc = App.StandbyScreenApi.GetLockScreenSettings(out _lockScreenSettings);
                }
                catch (Exception ex)
                {
                    rc = StandbyScreenReturnCode.InternalError;
                    _initSucceeded = false;
                    Logging.LogError("MainPage.OnNavigatedTo(): retrieving Lock screen settings failed", ex);
                }

                if (rc != StandbyScreenReturnCode.Okay)
                {
                    Logging.LogError("MainPage.OnNavigatedTo(): retrieving Lock screen settings failed, disabling controls. Return code:" + rc);
                    DisableControls();

                }
            }

            // Perform API-dependent controls initialization
            // Each feature is responsible of hiding its corresponding control if its not supported.
            if (_initSucceeded)
            {
                // Runs on every successful visit, storing the current mode again when it is not
                // Off.
                StoreGlanceActiveMode();

                // Initialize UI controls. Only once.
                if (!_isInitialized)
                {
                    Logging.LogInfo("MainPage.OnNavigatedTo(): starting control initialization.");
                    // Order matters. InitializeNightModeControl and InitializeGlanceMode fill the
                    // picker items that InitializeNightMode and InitializeStandby select from.
                    // InitializeAlwaysOnCharging runs after InitializeStandby, so its panel
                    // visibility is the one that stays.
                    InitializeNightModeControl();
                    InitializeGlanceMode();
                    InitializeLockScreenSettingsLaunchParagraph();
                    InitializeDate();
                    InitializeStandby();   // does its own internal checks
                    InitializeBackgroundAppLaunchParagraph();
                    InitializeAlwaysOnCharging(); // depends on InitializeGlanceMode()
                    InitializeNightMode();
                    _isInitialized = true;
                }

                // These run on every visit, outside the once-only block, because they depend on
                // _lockScreenSettings, which is re-read above each time. They also reset their
                // initial-state fields, so analytics compare against the state at the latest
                // visit.
                InitializeLockInfoStatus(); // AK prereq
                InitializeBottomIndicators(); // AK prereq
                InitializeAppGraphic(); // AK prereq
            }
        }

        protected override void OnNavigatingFrom(System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            Logging.LogInfo("MainPage.OnNavigatingFrom().");

            // Clearing the flag makes a message box loop that is still awaiting show its dialog
            // again once it resumes.
            _showingDialog = false;

            // Only Back navigation reports analytics; moving forward to another page, or to
            // RebootPage, reports nothing.
            if (e.NavigationMode == System.Windows.Navigation.NavigationMode.Back)
            {
                /// Collect all UI control values changed during visit and report analytic events
                Logging.LogInfo("MainPage.OnNavigatingFrom(): logging analytics events.");

                List<string> events = new List<string>();

                // Each picker appends its own changes using the same name_value pattern. The
                // toggles below add entries such as DateMode_1 when turned on, or DateMode_0 when
                // turned off.
                StandbyScreenModeList.GetChanges("{0}_{1}", events);
                NightModeSelector.GetChanges("{0}_{1}", events);
                // Compares the final state with the value recorded when the toggle was
                // initialized. Only a difference adds an event, so turning a toggle off and back
                // on within one visit reports nothing.
                if (AlwaysOnCharging.IsChecked != _initialAlwaysOnChargingMode)
                {
                    events.Add(String.Format("{0}_{1}", "AlwaysOnChargingMode", AlwaysOnCharging.IsChecked.Value ? "1" : "0"));
                }
                if (OptionDate.IsChecked != _initialDateMode)
                {
                    events.Add(String.Format("{0}_{1}", "DateMode", OptionDate.IsChecked.Value ? "1" : "0"));
                }
                if (OptionLockInfoStatus.IsChecked != _initialLockInfoStatusMode)
                {
                    events.Add(String.Format("{0}_{1}", "AppStatusMode", OptionLockInfoStatus.IsChecked.Value ? "1" : "0"));
                }
                if (BottomIndicatorsStatus.IsChecked != _initialBottomIndicatorsMode)
                {
                    events.Add(String.Format("{0}_{1}", "QuickStatusMode", BottomIndicatorsStatus.IsChecked.Value ? "1" : "0"));
                }
                if (OptionAppGraphic.IsChecked != _initialAppGraphicMode)
                {
                    events.Add(String.Format("{0}_{1}", "BackgroundAppMode", OptionAppGraphic.IsChecked.Value ? "1" : "0"));
                }

                /// Log the current app graphic provider regardless of whether it has changed or not
                if (OptionAppGraphic.IsChecked.Value)
                {
                    // Read from the API when leaving, so the event names the provider active now
                    // rather than the one seen on entry.
                    Guid bgGraphicProvider = App.StandbyScreenApi.GetCurrentAppGraphicProvider();
                    events.Add(String.Format("{0}_{1}", "CurrentAppGraphicProvider", bgGraphicProvider));
                }

                // All changed toggles and picker entries go out in one batch; an empty list sends
                // nothing.
                if (events.Count > 0)
                {
                    AppAnalytics.Instance.ReportEvents(events);
                }

                if (StartTime.HasChanged())
                {
                    // Time changes are reported one event per control, using the control's own
                    // change tracking rather than an initial-value field.
                    AppAnalytics.Instance.ReportEvent("StartTime", "StartTime", StartTime.StateName());
                }

                if (EndTime.HasChanged())
                {
                    AppAnalytics.Instance.ReportEvent("EndTime", "EndTime", EndTime.StateName());
                }
            }
        }

        /// <summary>
        /// Initializes the StandbyScreenMode UI control.
        /// </summary>
        private void InitializeGlanceMode()
        {
            Logging.LogInfo("MainPage.InitializeGlanceMode().");

            // Clearing first keeps the list from duplicating if this is called again. Item values
            // are StandbyScreenMode integers, so GlanceModePicker_SelectionChanged casts the
            // selected value straight back to a mode.
            StandbyScreenModeList.Items.Clear();
            StandbyScreenModeList.Items.Add(new MultiValueItem("Off", AppResources.NwwpDisplaytouchsettingsStandbyScreenOffText, (int)StandbyScreenMode.Off, String.Empty));
            StandbyScreenModeList.Items.Add(new MultiValueItem("Quick", AppResources.NwwpDisplaytouchsettingsStandbyScreenQuickText, (int)StandbyScreenMode.Quick, AppResources.NLGlanceScreen));
            string hint = AppResources.NwwpDisplaytouchsettingsIntervalFooterTXT;
            // Full mode is keyed Timeout in the picker and carries the interval footer text as its
            // hint.
            StandbyScreenModeList.Items.Add(new MultiValueItem("Timeout", AppResources.NwwpDisplaytouchsettingsStandbyScreenOnText, (int)StandbyScreenMode.Full, hint));
            StandbyScreenModeList.Items.Add(new MultiValueItem("AlwaysOn", AppResources.NLGlance30SettingsAlwaysonTXT, (int)StandbyScreenMode.AlwaysOn, AppResources.NwwpDisplaytouchsettingsAlwaysonFooterTXT));
        }

        /// <summary>
        /// Initializes the clock and background date UI controls.
        /// </summary>
        private void InitializeDate()
        {
            Logging.LogInfo("MainPage.InitializeDate().");

            if (App.StandbyScreenApi.IsFeatureSupported(LumiaStandbyScreen.APIFeature.Date))
            {
                Logging.LogInfo("MainPage.InitializeDate(): feature enabled.");
                // Date is one bit in the DrawElements flag mask. For example, with DrawElements
                // holding Clock and Date, the AND leaves the Date bit, the result is above 0, and
                // the toggle starts checked.
                _initialDateMode = (_standbyScreenSettings.DrawElements & (int)StandbyScreenDrawElements.Date) > 0;
                OptionDate.IsChecked = _initialDateMode;
                if (OptionDate.IsChecked.Value)
                {
                    // The label text follows the toggle state; the Checked and Unchecked handlers
                    // keep it in step afterwards.
                    OptionDate.Content = AppResources.NLGlance30OnButttonText;
                }
                else
                {
                    OptionDate.Content = AppResources.NLGlance30ExceptionsOff;
                }
            }
            else
            {
                Logging.LogInfo("MainPage.InitializeDate(): feature disabled, hiding control.");
                // An unsupported feature hides only its own control; nothing else on the page
                // depends on this toggle.
                OptionDate.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Initializes the Lock related information UI control.
        /// </summary>
        private void InitializeLockInfoStatus()
        {
            Logging.LogInfo("MainPage.InitializeLockInfoStatus().");

            if (App.StandbyScreenApi.IsFeatureSupported(LumiaStandbyScreen.APIFeature.AppStatus) &&
                App.StandbyScreenApi.IsFeatureSupported(LumiaStandbyScreen.APIFeature.LockScreenSettings))
            {
                Logging.LogInfo("MainPage.InitializeLockInfoStatus(): feature enabled.");

                // Unlike the other toggles, this one starts from a separate boolean rather than a
                // DrawElements bit.
                _initialLockInfoStatusMode = _standbyScreenSettings.ShowDetailedAppStatus;
                OptionLockInfoStatus.IsChecked = _initialLockInfoStatusMode;
                if (OptionLockInfoStatus.IsChecked.Value)
                {
                    OptionLockInfoStatus.Content = AppResources.NLGlance30OnButttonText;
                }
                else
                {
                    OptionLockInfoStatus.Content = AppResources.NLGlance30ExceptionsOff;
                }

                // Enabled only when DetailedStatusSet is exactly true; otherwise the toggle stays
                // visible but cannot be changed.
                if (_lockScreenSettings.DetailedStatusSet == true)
                {
                    OptionLockInfoStatus.IsEnabled = true;
                }
                else
                {
                    OptionLockInfoStatus.IsEnabled = false;

                }
            }
            else
            {
                Logging.LogInfo("MainPage.InitializeLockInfoStatus(): feature disabled, hiding control.");
                OptionLockInfoStatus.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Initializes the Lock related quick status UI control.
        /// </summary>
        private void InitializeBottomIndicators()
        {
            Logging.LogInfo("MainPage.InitializeBottomIndicators().");

            if (App.StandbyScreenApi.IsFeatureSupported(LumiaStandbyScreen.APIFeature.LockScreenSettings))
            {
                // Needs only the lock screen feature, while the lock-info and app-graphic toggles
                // also need their own feature flag.
                _initialBottomIndicatorsMode = (_standbyScreenSettings.DrawElements & (int)StandbyScreenDrawElements.BottomIndicators) > 0;
                BottomIndicatorsStatus.IsChecked = _initialBottomIndicatorsMode;

                if (BottomIndicatorsStatus.IsChecked.Value)
                {
                    BottomIndicatorsStatus.Content = AppResources.NLGlance30OnButttonText;
                }
                else
                {
                    BottomIndicatorsStatus.Content = AppResources.NLGlance30ExceptionsOff;
                }


                // Enabled when any entry in QuickStatusSet is true; an empty or all-false array
                // disables the toggle but keeps it visible.
                if (_lockScreenSettings.QuickStatusSet.Contains<bool>(true))
                {
                    BottomIndicatorsStatus.IsEnabled = true;
                }
                else
                {
                    BottomIndicatorsStatus.IsEnabled = false;

                }
            }
            else
            {
                Logging.LogInfo("MainPage.InitializeBottomIndicators(): feature disabled, hiding control.");
                BottomIndicatorsStatus.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Initializes the background app UI control.
        /// </summary>
        private void InitializeAppGraphic()
        {
            Logging.LogInfo("MainPage.InitializeAppGraphic().");

            if (App.StandbyScreenApi.IsFeatureSupported(LumiaStandbyScreen.APIFeature.AppGraphic) &&
                App.StandbyScreenApi.IsFeatureSupported(LumiaStandbyScreen.APIFeature.LockScreenSettings))
            {
                Logging.LogInfo("MainPage.InitializeAppGraphic(): feature enabled.");

                _initialAppGraphicMode = (_standbyScreenSettings.DrawElements & (int)StandbyScreenDrawElements.AppGraphic) > 0;
                OptionAppGraphic.IsChecked = _initialAppGraphicMode;
                if (OptionAppGraphic.IsChecked.Value)
                {
                    OptionAppGraphic.Content = AppResources.NLGlance30OnButttonText;
                }
                else
                {
                    OptionAppGraphic.Content = AppResources.NLGlance30ExceptionsOff;
                }

                // Mirrors the lock screen background provider into the API, then reads the current
                // provider back. The read-back decides below whether the toggle can be used.
                App.StandbyScreenApi.SetCurrentAppGraphicProvider(_lockScreenSettings.BackgroundProvider);
                Guid currentProvider = App.StandbyScreenApi.GetCurrentAppGraphicProvider();

                // Battery saver takes precedence: the toggle is disabled and the battery-saver
                // note shown, whatever the provider check would give. BackgroundAppText is left as
                // it was in this branch.
                if (Windows.Phone.System.Power.PowerManager.PowerSavingMode == PowerSavingMode.On)
                {
                    OptionAppGraphic.IsEnabled = false;
                    BackgroundAppBatterySave.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    // An empty provider GUID, or a read-back that differs from the lock screen
                    // provider, disables the toggle and shows the explanatory text instead.
                    if (currentProvider != Guid.Empty && currentProvider == _lockScreenSettings.BackgroundProvider)
                    {
                        OptionAppGraphic.IsEnabled = true;
                        BackgroundAppText.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    else
                    {
                        OptionAppGraphic.IsEnabled = false;
                        BackgroundAppText.Visibility = System.Windows.Visibility.Visible;
                    }
                }
            }
            else
            {
                Logging.LogInfo("MainPage.InitializeAppGraphic(): feature disabled, hiding control.");
                OptionAppGraphic.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        private void InitializeAlwaysOnCharging()
        {
            Logging.LogInfo("MainPage.InitializeAlwaysOnCharging().");

            // Needs the built-in hardware light feature; without it the whole charging panel is
            // hidden.
            if (App.StandbyScreenApi.IsFeatureSupported(LumiaStandbyScreen.APIFeature.Builtinhardwarelight))
            {
                Logging.LogInfo("MainPage.InitializeAlwaysOnCharging(): feature enabled.");

                AlwaysOnCharging.IsChecked = _standbyScreenSettings.AlwaysOnInCharger;
                if (AlwaysOnCharging.IsChecked.Value)
                {
                    AlwaysOnCharging.Content = AppResources.NLGlance30OnButttonText;
                    AlwaysOnChargingText.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    AlwaysOnCharging.Content = AppResources.NLGlance30ExceptionsOff;
                    AlwaysOnChargingText.Visibility = System.Windows.Visibility.Collapsed;
                }

                // Recorded after the control is set, for the analytics comparison in
                // OnNavigatingFrom.
                _initialAlwaysOnChargingMode = _standbyScreenSettings.AlwaysOnInCharger;

                // Control show/hide behavior
                if (_standbyScreenSettings.Mode == LumiaStandbyScreen.StandbyScreenMode.Full ||
                    _standbyScreenSettings.Mode == LumiaStandbyScreen.StandbyScreenMode.Quick)
                {
                    // Only Full and Quick modes offer always-on while charging; any other mode
                    // hides the panel. This overrides the visibility InitializeStandby set
                    // earlier.
                    AlwaysOnChargingPanel.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    AlwaysOnChargingPanel.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
            else
            {
                Logging.LogInfo("MainPage.InitializeAlwaysOnCharging(): feature disabled, hiding control.");

                AlwaysOnChargingPanel.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Initializes the Night Mode UI control.
        /// </summary>
        private void InitializeNightModeControl()
        {
            Logging.LogInfo("MainPage.InitializeNightModeControl().");

            // Off is always item 0, and the first scheduled choice added next is item 1, which
            // InitializeNightMode relies on for its index-based fallbacks.
            NightModeSelector.Items.Clear();
            NightModeSelector.Items.Add(new MultiValueItem("Off", AppResources.NLGlance30NightoModeOff, (int)AppNightMode.Off, String.Empty));

            if (App.StandbyScreenApi.IsFeatureSupported(LumiaStandbyScreen.APIFeature.NightModeColor))
            {
                Logging.LogInfo("MainPage.InitializeNightModeControl(): Night mode color feature enabled, adding items.");

                // With color support, Red is item 1, followed by Green, Blue and, when hiding is
                // also supported, Hide; the plain Scheduled choice is not offered.
                NightModeSelector.Items.Add(new MultiValueItem("SetTimeRed", AppResources.NwwpDisplaytouchsettingsNightModeRedText, (int)AppNightMode.ScheduledRed, AppResources.NLGlance30DimstheglanceTXT));
                NightModeSelector.Items.Add(new MultiValueItem("SetTimeGreen", AppResources.NLGlance30NightmodeGreenTXT, (int)AppNightMode.ScheduledGreen, AppResources.NLGlance30DimstheglanceTXT));
                NightModeSelector.Items.Add(new MultiValueItem("SetTimeBlue", AppResources.NLGlance30NightmodeBlueTXT, (int)AppNightMode.ScheduledBlue, AppResources.NLGlance30DimstheglanceTXT));

                if (App.StandbyScreenApi.IsFeatureSupported(LumiaStandbyScreen.APIFeature.NightModeHide))
                {
                    NightModeSelector.Items.Add(new MultiValueItem("SetHide", AppResources.NwwpDisplaytouchsettingsHideGlanceScreenText, (int)AppNightMode.ScheduledHide, AppResources.NLGlance30NightmodeHideFooterTXT));
                }
            }
            else
            {
                // Without color support the list has exactly two items: Off and Scheduled.
                NightModeSelector.Items.Add(new MultiValueItem("SetTime", AppResources.NLGlance30NightModeTXT, (int)AppNightMode.Scheduled, AppResources.NLGlance30DimstheglanceTXT));
            }
        }

        /// <summary>
        /// Initializes clock, background graphic and top indicators.
        /// </summary>
        private void InitializeStandby()
        {
            /// Clock, app graphic and indicators are treated as a single control.
            try
            {
                // Clock, visual background and top indicators are forced on together: if any of
                // the three bits is missing, the mask is OR-ed in and written back. For example,
                // DrawElements with only Clock fails the equality test, gains the other two bits,
                // and is sent to the API once.
                int mask = (int)(LumiaStandbyScreen.StandbyScreenDrawElements.VisualBackground |
                                 LumiaStandbyScreen.StandbyScreenDrawElements.Clock |
                                LumiaStandbyScreen.StandbyScreenDrawElements.TopIndicators);

                if ((_standbyScreenSettings.DrawElements & mask) != mask)
                {
                    _standbyScreenSettings.DrawElements |= mask;
                    LumiaStandbyScreen.StandbyScreenReturnCode rc = App.StandbyScreenApi.SetStandbyScreenSettings(_standbyScreenSettings);
                    if (rc != LumiaStandbyScreen.StandbyScreenReturnCode.Okay)
                    {
                        Logging.LogError("MainPage.InitializeStandby(): Failed to set clock, background graphic and top indicators on, err = " + rc);
                    }
                }
            }
            catch (Exception e)
            {
                // A failure is only logged; the mode list below is still initialized from the
                // in-memory settings, which already carry the forced bits.
                Logging.LogError("MainPage.InitializeStandby(): Failed to set clock, background graphic and top indicators on", e);

            }

            Logging.LogInfo("MainPage.InitializeStandby(): Initializing glance mode list.");

            // The initial selection is set before Initialize so the picker opens on the mode read
            // from the service.
            StandbyScreenModeList.InitItemValue = (int)_standbyScreenSettings.Mode;
            StandbyScreenModeList.Initialize();

            // Off hides the content and charging panels. Any other mode shows the content panel,
            // and shows the charging panel only when the mode is not AlwaysOn and the hardware
            // light feature exists.
            if (_standbyScreenSettings.Mode == StandbyScreenMode.Off)
            {
                ContentSettingsPanel.Visibility = System.Windows.Visibility.Collapsed;
                AlwaysOnChargingPanel.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                if (_standbyScreenSettings.Mode == StandbyScreenMode.AlwaysOn)
                {
                    AlwaysOnChargingPanel.Visibility = System.Windows.Visibility.Collapsed;
                }
                else if (App.StandbyScreenApi.IsFeatureSupported(LumiaStandbyScreen.APIFeature.Builtinhardwarelight))
                {
                    AlwaysOnChargingPanel.Visibility = System.Windows.Visibility.Visible;
                }

                ContentSettingsPanel.Visibility = System.Windows.Visibility.Visible;

                // The start and end time panel shows only for scheduled night mode;
                // InitializeNightMode later applies the same rule.
                if (_standbyScreenSettings.NightMode == LumiaStandbyScreen.NightMode.Scheduled)
                {
                    SetTimePanel.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    SetTimePanel.Visibility = System.Windows.Visibility.Collapsed;
                }

                NightModeSelector.IsEnabled = true;
                StartTime.IsEnabled = true;
                EndTime.IsEnabled = true;
            }

            // Refreshes the app tile from the current settings whenever standby is initialized.
            App.UpdateAppTileText(_standbyScreenSettings);
        }

        private void InitializeNightMode()
        {
            Logging.LogInfo("MainPage.InitializeNightMode().");

            // The time controls start from the service values, so their change tracking, used for
            // analytics, measures from what was stored.
            StartTime.InitHour = _standbyScreenSettings.NightModeStartHour;
            StartTime.InitMinute = _standbyScreenSettings.NightModeStartMinute;
            EndTime.InitHour = _standbyScreenSettings.NightModeEndHour;
            EndTime.InitMinute = _standbyScreenSettings.NightModeEndMinute;

            StartTime.Initialize();
            EndTime.Initialize();

            MultiValueItem mvItem = null;

            // Maps the stored settings back to a picker item. With color support and night mode
            // on, Hide is chosen first when SwitchOffInNightMode is set and hiding is supported.
            // Otherwise an exact match against one of the three color constants decides, and
            // anything else, such as no color or another color, falls back to item 1, which is
            // Red.
            if (App.StandbyScreenApi.IsFeatureSupported(LumiaStandbyScreen.APIFeature.NightModeColor))
            {
                if (_standbyScreenSettings.NightMode != LumiaStandbyScreen.NightMode.Off)
                {
                    if (App.StandbyScreenApi.IsFeatureSupported(LumiaStandbyScreen.APIFeature.NightModeHide) &&
                        _standbyScreenSettings.SwitchOffInNightMode)
                    {
                        mvItem = NightModeSelector.Items.FirstOrDefault(x => x.Value == (int)AppNightMode.ScheduledHide);
                    }
                    else if (_standbyScreenSettings.NightModeCustomColor != null && _standbyScreenSettings.NightModeCustomColor == COLOR_NIGHT_MODE_RED)
                    {
                        mvItem = NightModeSelector.Items.FirstOrDefault(x => x.Value == (int)AppNightMode.ScheduledRed);
                    }
                    else if (_standbyScreenSettings.NightModeCustomColor != null && _standbyScreenSettings.NightModeCustomColor == COLOR_NIGHT_MODE_GREEN)
                    {
                        mvItem = NightModeSelector.Items.FirstOrDefault(x => x.Value == (int)AppNightMode.ScheduledGreen);
                    }
                    else if (_standbyScreenSettings.NightModeCustomColor != null && _standbyScreenSettings.NightModeCustomColor == COLOR_NIGHT_MODE_BLUE)
                    {
                        mvItem = NightModeSelector.Items.FirstOrDefault(x => x.Value == (int)AppNightMode.ScheduledBlue);
                    }
                    else
                    {
                        mvItem = NightModeSelector.Items[1];
                    }
                }
                else
                {
                    mvItem = NightModeSelector.Items[0];
                }
            }
            else
            {
                if (_standbyScreenSettings.NightMode != LumiaStandbyScreen.NightMode.Off)
                {
                    // Without color support any non-Off mode selects item 1, the plain Scheduled
                    // choice.
                    mvItem = NightModeSelector.Items[1];
                }
                else
                {
                    mvItem = NightModeSelector.Items[0];
                }
            }

            // The item chosen by the branches above becomes the picker's starting selection.
            NightModeSelector.InitItemValue = mvItem.Value;
            NightModeSelector.Initialize();

            if (_standbyScreenSettings.NightMode == LumiaStandbyScreen.NightMode.Scheduled)
            {
                SetTimePanel.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                SetTimePanel.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Splits the localized caption at its {0} placeholder and puts the link between the two
        /// halves. For example, "Go to {0} to change this" gives "Go to " before the link and " to
        /// change this" after it. Text without a placeholder ends up entirely before the link, and
        /// text after a second placeholder is dropped.
        /// </summary>
        private void InitializeLockScreenSettingsLaunchParagraph()
        {
            string str = AppResources.NLGlance30SelectCaptionText;
            String leftPart = string.Empty;
            String rightPart = string.Empty;
            String[] parts = null;

            // The pattern escapes the opening brace so the regex matches the literal text {0}.
            parts = System.Text.RegularExpressions.Regex.Split(str, "\\{0}");

            if (parts.Length > 0)
            {
                leftPart = parts[0];
            }

            if (parts.Length > 1)
            {
                rightPart = parts[1];
            }

            LockScreenSettingsLaunchRun1.Text = leftPart;
            LockScreenSettingsLaunchLink.Inlines.Add(AppResources.NLGlance30SelectCaptionLinkTXT);
            // Subscribed inside the once-only initialization, so the link has one handler per page
            // instance.
            LockScreenSettingsLaunchLink.Click += new System.Windows.RoutedEventHandler(LockscreenSettingsLinkClicked);
            LockScreenSettingsLaunchRun2.Text = rightPart;
        }

        private async void LockscreenSettingsLinkClicked(object sender, System.Windows.RoutedEventArgs e)
        {
            // Reports the click with an empty value, so the event name ends in an underscore.
            AppAnalytics.Instance.ReportEvent(String.Format("{0}_{1}", "LockscreenSettingsLinkClicked", ""));
            // Opens the system lock screen settings. When the user comes back, OnNavigatedTo
            // re-reads the lock screen settings and refreshes the dependent toggles.
            await Windows.System.Launcher.LaunchUriAsync(new Uri("ms-settings-lock:"));
        }

        /// <summary>
        /// Same placeholder split as the lock screen paragraph, applied to the background app
        /// footer text and its link.
        /// </summary>
        private void InitializeBackgroundAppLaunchParagraph()
        {
            string str = AppResources.NLGlance30BackgroundappOnFooterTXT;
            String leftPart = string.Empty;
            String rightPart = string.Empty;
            String[] parts = null;

            parts = System.Text.RegularExpressions.Regex.Split(str, "\\{0}");

            if (parts.Length > 0)
            {
                leftPart = parts[0];
            }

            if (parts.Length > 1)
            {
                rightPart = parts[1];
            }

            BackgroundAppLaunchRun1.Text = leftPart;
            BackgroundAppLaunchLink.Inlines.Add(AppResources.NLGlance30SeewhichappsTXT);
            BackgroundAppLaunchLink.Click += new System.Windows.RoutedEventHandler(BackgroundAppLaunchLinkClicked);
            BackgroundAppLaunchRun2.Text = rightPart;
        }

        private void BackgroundAppLaunchLinkClicked(object sender, System.Windows.RoutedEventArgs e)
        {
            // Opens the in-app page listing apps; returning runs OnNavigatedTo again, which
            // refreshes the app graphic toggle.
            NavigationService.Navigate(new Uri("/Pages/GlanceAppsPage.xaml", UriKind.Relative));
        }

        private void GlanceModePicker_SelectionChanged(object sender, MultiValueEventArgs e)
        {
            if (e.Item != null)
            {
                // Selecting the mode already in the settings does nothing, so re-selecting it,
                // including through the picker's own initial selection, writes nothing.
                if (e.Item.Value != (int)(_standbyScreenSettings.Mode))
                {
                    Logging.LogInfo("MainPage.GlanceModePicker_SelectionChanged(): Glance mode selection changed.");

                    _standbyScreenSettings.Mode = (StandbyScreenMode)(e.Item.Value);
                    // A failed write is only logged. The in-memory mode keeps the new value, and
                    // the stored mode and tile below are updated anyway.
                    LumiaStandbyScreen.StandbyScreenReturnCode rc = App.StandbyScreenApi.SetStandbyScreenSettings(_standbyScreenSettings);
                    if (rc != LumiaStandbyScreen.StandbyScreenReturnCode.Okay)
                    {
                        Logging.LogError("MainPage.GlanceModePicker_SelectionChanged(): Failed to set Glance settings, err = " + rc);
                    }

                    // StoreGlanceActiveMode ignores Off, so switching to Off leaves the previous
                    // active mode stored.
                    StoreGlanceActiveMode();
                    App.UpdateAppTileText(_standbyScreenSettings);

                    if (_standbyScreenSettings.Mode == StandbyScreenMode.Off)
                    {
                        ContentSettingsPanel.Visibility = System.Windows.Visibility.Collapsed;
                        AlwaysOnChargingPanel.Visibility = System.Windows.Visibility.Collapsed;

                        // Reset the current Glance background graphic provider to prevent it from rendering when the user switches to Off mode
                        rc = App.StandbyScreenApi.SetCurrentBackgroundGraphicProvider(Guid.Empty);

                        if (rc != LumiaStandbyScreen.StandbyScreenReturnCode.Okay)
                        {
                            Logging.LogError("MainPage.GlanceModePicker_SelectionChanged(): Could not reset current Glance background graphic provider, err = " + rc);
                        }
                    }
                    else
                    {
                        ContentSettingsPanel.Visibility = System.Windows.Visibility.Visible;

                        if (_standbyScreenSettings.Mode == StandbyScreenMode.AlwaysOn)
                        {
                            AlwaysOnChargingPanel.Visibility = System.Windows.Visibility.Collapsed;
                        }
                        else if (App.StandbyScreenApi.IsFeatureSupported(LumiaStandbyScreen.APIFeature.Builtinhardwarelight))
                        {
                            AlwaysOnChargingPanel.Visibility = System.Windows.Visibility.Visible;

                            // Switching into Full or Quick with hardware light support turns
                            // always-on while charging off. Setting IsChecked updates the toggle,
                            // and the direct call clears the setting and writes it. The handler's
                            // guard makes the second of the two a no-op if the IsChecked change
                            // already raised it.
                            if (_standbyScreenSettings.Mode == LumiaStandbyScreen.StandbyScreenMode.Full ||
                                _standbyScreenSettings.Mode == LumiaStandbyScreen.StandbyScreenMode.Quick)
                            {
                                AlwaysOnCharging.IsChecked = false;
                                AlwaysOnCharging_Unchecked(null, null);
                            }
                        }
                    }
                }
            }
            else
            {
                // Should NEVER happen
                Logging.LogError("MainPage.GlanceModePicker_SelectionChanged(): Null item in glance mode selection change, hiding control");
                // On a null item only the content panel is hidden; the settings are not changed.
                ContentSettingsPanel.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        private void NightModePicker_SelectionChanged(object sender, MultiValueEventArgs e)
        {
            if (e.Item != null)
            {
                // The three night mode fields are captured before editing, so the service is
                // written only when at least one really changed. Moving from Red to Green keeps
                // NightMode Scheduled but changes the color, so it writes; picking Red again while
                // Red is stored writes nothing.
                LumiaStandbyScreen.NightMode initialNightMode = _standbyScreenSettings.NightMode;
                System.Windows.Media.Color? initialCustomColor = _standbyScreenSettings.NightModeCustomColor;
                Boolean initialSwitchOffInNightMode = _standbyScreenSettings.SwitchOffInNightMode;

                if (e.Item.Value != (int)AppNightMode.Off)
                {
                    _standbyScreenSettings.NightMode = LumiaStandbyScreen.NightMode.Scheduled;
                    SetTimePanel.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    _standbyScreenSettings.NightMode = LumiaStandbyScreen.NightMode.Off;
                    SetTimePanel.Visibility = System.Windows.Visibility.Collapsed;
                }


                bool switchOff = false;
                System.Windows.Media.Color? customColor = null;
                // The three color items set their constant, and Hide sets switch-off with no
                // color. Off and plain Scheduled clear both, so plain Scheduled stores night mode
                // with no custom color.
                switch ((AppNightMode)e.Item.Value)
                {
                    case AppNightMode.ScheduledBlue:
                        customColor = COLOR_NIGHT_MODE_BLUE;
                        break;
                    case AppNightMode.ScheduledGreen:
                        customColor = COLOR_NIGHT_MODE_GREEN;
                        break;
                    case AppNightMode.ScheduledRed:
                        customColor = COLOR_NIGHT_MODE_RED;
                        break;
                    case AppNightMode.ScheduledHide:
                        switchOff = true;
                        customColor = null;
                        break;
                    case AppNightMode.Off:
                    default:
                        customColor = null;
                        break;
                }

                // Both fields are overwritten on every selection, so moving from Hide to a color
                // also clears SwitchOffInNightMode.
                _standbyScreenSettings.NightModeCustomColor = customColor;
                _standbyScreenSettings.SwitchOffInNightMode = switchOff;

                if (initialNightMode != _standbyScreenSettings.NightMode ||
                    initialCustomColor != _standbyScreenSettings.NightModeCustomColor ||
                    initialSwitchOffInNightMode != _standbyScreenSettings.SwitchOffInNightMode)
                {
                    Logging.LogInfo("MainPage.NightModePicker_SelectionChanged(): Night mode selection changed.");

                    LumiaStandbyScreen.StandbyScreenReturnCode rc = App.StandbyScreenApi.SetStandbyScreenSettings(_standbyScreenSettings);
                    if (rc != LumiaStandbyScreen.StandbyScreenReturnCode.Okay)
                    {
                        Logging.LogError("MainPage.NightModePicker_SelectionChanged(): Failed to set Glance settings, err = " + rc);
                    }
                }
            }
            else
            {
                // Should NEVER happen
                Logging.LogError("MainPage.NightModePicker_SelectionChanged(): Null item in night mode selection change, hiding control");
                SetTimePanel.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        private void NightModeTime_ValueChanged(object sender, TimeValueEventArgs e)
        {
            LumiaStandbyScreen.StandbyScreenReturnCode rc = StandbyScreenReturnCode.Okay;

            // The Tag set in the constructor chooses which pair of fields to update; a null Tag
            // gives a null TimeType, and the handler does nothing.
            TimeType? timeType = (TimeType?)((CustomTimeValueControl)sender).Tag;
            if (timeType.HasValue)
            {
                switch (timeType.Value)
                {
                    case TimeType.DarkModeStart:
                        // Writes only when the hour or minute differs from the stored value, so a
                        // time equal to the stored one, such as the value set by
                        // InitializeNightMode, sends nothing.
                        if (e.Hour != _standbyScreenSettings.NightModeStartHour || e.Minute != _standbyScreenSettings.NightModeStartMinute)
                        {
                            Logging.LogInfo("MainPage.NightModeTime_ValueChanged(): night mode start changed. Time:" + e.Hour + ":" + e.Minute);
                            _standbyScreenSettings.NightModeStartHour = e.Hour;
                            _standbyScreenSettings.NightModeStartMinute = e.Minute;
                            rc = App.StandbyScreenApi.SetStandbyScreenSettings(_standbyScreenSettings);
                        }

                        break;

                    case TimeType.DarkModeEnd:
                        if (e.Hour != _standbyScreenSettings.NightModeEndHour || e.Minute != _standbyScreenSettings.NightModeEndMinute)
                        {
                            Logging.LogInfo("MainPage.Time_ValueChanged(): night mode end changed. Time:" + e.Hour + ":" + e.Minute);

                            _standbyScreenSettings.NightModeEndHour = e.Hour;
                            _standbyScreenSettings.NightModeEndMinute = e.Minute;
                            rc = App.StandbyScreenApi.SetStandbyScreenSettings(_standbyScreenSettings);
                        }

                        break;
                }

                // rc starts as Okay, so an unchanged time logs nothing.
                if (rc != LumiaStandbyScreen.StandbyScreenReturnCode.Okay)
                {
                    Logging.LogError("MainPage.NightModeTime_ValueChanged(): Failed to set Glance settings, err = " + rc);
                }
            }
        }

        private void Date_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            // Acts only when the stored bit disagrees with the new toggle state. If setting
            // IsChecked in InitializeDate raises this event, no write is made.
            if ((_standbyScreenSettings.DrawElements & (int)StandbyScreenDrawElements.Date) == 0)
            {
                Logging.LogInfo("MainPage.Date_Checked().");

                OptionDate.Content = AppResources.NLGlance30OnButttonText;
                _standbyScreenSettings.DrawElements |= (int)StandbyScreenDrawElements.Date;
                LumiaStandbyScreen.StandbyScreenReturnCode rc = App.StandbyScreenApi.SetStandbyScreenSettings(_standbyScreenSettings);
                if (rc != LumiaStandbyScreen.StandbyScreenReturnCode.Okay)
                {
                    Logging.LogError("MainPage.Date_Checked(): Failed to set Glance settings, err = " + rc);
                }
            }
        }

        private void Date_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            if ((_standbyScreenSettings.DrawElements & (int)StandbyScreenDrawElements.Date) > 0)
            {
                Logging.LogInfo("MainPage.Date_Unchecked().");

                OptionDate.Content = AppResources.NLGlance30ExceptionsOff;

                // Clears only the Date bit: DrawElements holding Clock and Date keeps Clock after
                // the AND with the complement.
                _standbyScreenSettings.DrawElements &= ~((int)StandbyScreenDrawElements.Date);
                LumiaStandbyScreen.StandbyScreenReturnCode rc = App.StandbyScreenApi.SetStandbyScreenSettings(_standbyScreenSettings);
                if (rc != LumiaStandbyScreen.StandbyScreenReturnCode.Okay)
                {
                    Logging.LogError("MainPage.Date_Unchecked(): Failed to set Glance settings, err = " + rc);
                }
            }
        }

        private void LockInfo_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            // The guard tests only the boolean. Turning the toggle on sets both the AppStatus draw
            // bit and ShowDetailedAppStatus before a single write.
            if (_standbyScreenSettings.ShowDetailedAppStatus == false)
            {
                Logging.LogInfo("MainPage.LockInfo_Checked().");

                OptionLockInfoStatus.Content = AppResources.NLGlance30OnButttonText;

                _standbyScreenSettings.DrawElements |= (int)StandbyScreenDrawElements.AppStatus;

                _standbyScreenSettings.ShowDetailedAppStatus = true;
                LumiaStandbyScreen.StandbyScreenReturnCode rc = App.StandbyScreenApi.SetStandbyScreenSettings(_standbyScreenSettings);
                if (rc != LumiaStandbyScreen.StandbyScreenReturnCode.Okay)
                {
                    Logging.LogError("MainPage.LockInfo_Checked(): Failed to set Glance settings, err = " + rc);
                }
            }
        }

        private void LockInfo_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (_standbyScreenSettings.ShowDetailedAppStatus == true)
            {
                Logging.LogInfo("MainPage.LockInfo_Unchecked().");

                OptionLockInfoStatus.Content = AppResources.NLGlance30ExceptionsOff;
                // Only ShowDetailedAppStatus is cleared; the AppStatus bit that was set when the
                // toggle was turned on stays in DrawElements.
                _standbyScreenSettings.ShowDetailedAppStatus = false;
                LumiaStandbyScreen.StandbyScreenReturnCode rc = App.StandbyScreenApi.SetStandbyScreenSettings(_standbyScreenSettings);
                if (rc != LumiaStandbyScreen.StandbyScreenReturnCode.Okay)
                {
                    Logging.LogError("MainPage.LockInfo_Unchecked(): Failed to set Glance settings, err = " + rc);
                }
            }
        }

        private void BottomIndicators_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            // Same guarded bit pattern as the date toggle, applied to the bottom indicators bit.
            if ((_standbyScreenSettings.DrawElements & (int)StandbyScreenDrawElements.BottomIndicators) == 0)
            {
                Logging.LogInfo("MainPage.BottomIndicators_Checked().");

                BottomIndicatorsStatus.Content = AppResources.NLGlance30OnButttonText;
                _standbyScreenSettings.DrawElements |= (int)StandbyScreenDrawElements.BottomIndicators;
                LumiaStandbyScreen.StandbyScreenReturnCode rc = App.StandbyScreenApi.SetStandbyScreenSettings(_standbyScreenSettings);
                if (rc != LumiaStandbyScreen.StandbyScreenReturnCode.Okay)
                {
                    Logging.LogError("MainPage.BottomIndicators_Checked(): Failed to set Glance settings, err = " + rc);
                }
            }
        }

        private void BottomIndicators_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            if ((_standbyScreenSettings.DrawElements & (int)StandbyScreenDrawElements.BottomIndicators) > 0)
            {
                Logging.LogInfo("MainPage.BottomIndicators_Unchecked().");

                BottomIndicatorsStatus.Content = AppResources.NLGlance30ExceptionsOff;

                _standbyScreenSettings.DrawElements &= ~((int)StandbyScreenDrawElements.BottomIndicators);
                LumiaStandbyScreen.StandbyScreenReturnCode rc = App.StandbyScreenApi.SetStandbyScreenSettings(_standbyScreenSettings);
                if (rc != LumiaStandbyScreen.StandbyScreenReturnCode.Okay)
                {
                    Logging.LogError("MainPage.BottomIndicators_Unchecked(): Failed to set Glance settings, err = " + rc);
                }
            }
        }

        private void AppGraphic_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            // Changes only the AppGraphic draw bit; the provider chosen in InitializeAppGraphic is
            // not touched.
            if ((_standbyScreenSettings.DrawElements & (int)StandbyScreenDrawElements.AppGraphic) == 0)
            {
                Logging.LogInfo("MainPage.AppGraphic_Checked().");

                OptionAppGraphic.Content = AppResources.NLGlance30OnButttonText;
                _standbyScreenSettings.DrawElements |= (int)StandbyScreenDrawElements.AppGraphic;
                LumiaStandbyScreen.StandbyScreenReturnCode rc = App.StandbyScreenApi.SetStandbyScreenSettings(_standbyScreenSettings);
                if (rc != LumiaStandbyScreen.StandbyScreenReturnCode.Okay)
                {
                    Logging.LogError("MainPage.AppGraphic_Checked(): Failed to set Glance settings, err = " + rc);
                }
            }
        }

        private void AppGraphic_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            if ((_standbyScreenSettings.DrawElements & (int)StandbyScreenDrawElements.AppGraphic) > 0)
            {
                Logging.LogInfo("MainPage.AppGraphic_Unchecked().");

                OptionAppGraphic.Content = AppResources.NLGlance30ExceptionsOff;
                _standbyScreenSettings.DrawElements &= ~((int)StandbyScreenDrawElements.AppGraphic);
                LumiaStandbyScreen.StandbyScreenReturnCode rc = App.StandbyScreenApi.SetStandbyScreenSettings(_standbyScreenSettings);
                if (rc != LumiaStandbyScreen.StandbyScreenReturnCode.Okay)
                {
                    Logging.LogError("MainPage.AppGraphic_Unchecked(): Failed to set Glance settings, err = " + rc);
                }
            }
        }

        private void AlwaysOnCharging_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            // Shows the charging note together with the On label; the write happens only when the
            // stored flag was off.
            if (_standbyScreenSettings.AlwaysOnInCharger == false)
            {
                Logging.LogInfo("MainPage.AlwaysOnCharging_Checked().");

                AlwaysOnCharging.Content = AppResources.NLGlance30OnButttonText;
                _standbyScreenSettings.AlwaysOnInCharger = true;

                AlwaysOnChargingText.Visibility = System.Windows.Visibility.Visible;

                LumiaStandbyScreen.StandbyScreenReturnCode rc = App.StandbyScreenApi.SetStandbyScreenSettings(_standbyScreenSettings);
                if (rc != LumiaStandbyScreen.StandbyScreenReturnCode.Okay)
                {
                    Logging.LogError("MainPage.AlwaysOnCharging_Checked(): Failed to set Glance settings, err = " + rc);
                }
            }
        }

        private void AlwaysOnCharging_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            // Also called directly with null arguments from GlanceModePicker_SelectionChanged;
            // neither argument is used. The stored-flag guard turns a second call after the
            // toggle's own event into a no-op.
            if (_standbyScreenSettings.AlwaysOnInCharger == true)
            {
                Logging.LogInfo("MainPage.AlwaysOnCharging_Unchecked().");

                AlwaysOnCharging.Content = AppResources.NLGlance30ExceptionsOff;

                AlwaysOnChargingText.Visibility = System.Windows.Visibility.Collapsed;

                _standbyScreenSettings.AlwaysOnInCharger = false;

                LumiaStandbyScreen.StandbyScreenReturnCode rc = App.StandbyScreenApi.SetStandbyScreenSettings(_standbyScreenSettings);
                if (rc != LumiaStandbyScreen.StandbyScreenReturnCode.Okay)
                {
                    Logging.LogError("MainPage.AlwaysOnCharging_Unchecked(): Failed to set Glance settings, err = " + rc);
                }
            }
        }

        private static bool IsGDR3()
        {
            try
            {
                // Only the OS build number is compared; major and minor version are not checked. A
                // build of 10512 passes and 10211 does not.
                int build = Environment.OSVersion.Version.Build;

                if (build >= GDR3_MINIMUM_AK_VERSION)
                {
                    return true;
                }

                Model.Logging.LogInfo("MainPage.IsGDR3(): AK version less than required");
            }
            catch
            {
                // Any exception while reading the version counts as below the minimum, so update
                // checks are skipped.
                Model.Logging.LogInfo("MainPage.IsGDR3(): failed to retrieve AK version");
            }

            return false;
        }

    }
}
