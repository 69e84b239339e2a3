/*
 * Settings page that loads the standby-screen configuration through a shared API object, shows it
 * in pickers, a charging switch, a pinboard list and two time controls, and writes each change
 * straight back. The constructor creates the API object once, storing it on App, then loads the
 * settings into _standbyScreenSettings; _initSucceeded records whether both steps worked.
 * OnNavigatedTo then either disables the controls or fills them, with most of the setup done only
 * once. The picker, time and charging handlers all edit that one settings instance and save the
 * whole object with SetStandbyScreenSettings. On leaving the app, differences from the values
 * recorded at load time are sent as analytics events, and the app tile title follows the selected
 * standby mode.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using System.Windows.Media;
using System.Windows.Navigation;

using Microsoft.Phone.Controls;
using Microsoft.Phone.Info;
using Nokia.StandbySettings.Model;
using NokiaStandbyScreen;
using Nokia.StandbySettings.Controls;
using StandbySettings.L10n.Resx;
using System.Windows.Controls.Primitives;

using Nokia.Analytics;
using MarketplaceUpdate;

namespace Nokia.StandbySettings.Pages
{
    public partial class MainPage : PhoneApplicationPage
    {
        /// <summary>
        /// Stored in each picker's Tag, so CustomListPicker_SelectionChanged, which serves both
        /// pickers, can tell which one raised the event.
        /// </summary>
        protected enum PickerType
        {
            LPMMode,
            DarkMode
        }
        /// <summary>
        /// Stored in each time control's Tag, so Time_ValueChanged knows whether to write the start
        /// or the end fields.
        /// </summary>
        protected enum TimeType
        {
            DarkModeStart,
            DarkModeEnd
        }
        
        /// <summary>
        /// Passed with the current application GUID when the constructor creates the shared
        /// StandbyScreen object.
        /// </summary>
        private const String ApiAuthenticationToken = "YOUR_API_KEY";

        /// <summary>
        /// Keys given as the first MultiValueItem argument for night mode entries; NightModeOff is
        /// also reused as the key of the standby "off" entry in SetupStandbyScreenMode.
        /// </summary>
        private const String NightModeRed    = "SetTimeRed";
        private const String NightModeGreen  = "SetTimeGreen";
        private const String NightModeBlue   = "SetTimeBlue";
        private const String NightModeOff    = "Off";
        private const String NightModeOn     = "SetTime";
        /// <summary>
        /// Integer values carried by the night mode picker items. Off maps to NightMode.Disabled;
        /// every other value maps to NightMode.Enabled. Only the three colored values also set a
        /// custom color.
        /// </summary>
        private enum AppNightMode
        {
            Off = 0,
            Scheduled = 1,
            ScheduledRed = 2,
            ScheduledGreen = 3,
            ScheduledBlue = 4
        }

        /// <summary>
        /// Compared with the saved NightModeCustomColor to pick the matching entry, and written
        /// back when a colored entry is chosen. The comparison needs exact ARGB equality, so any
        /// other stored color selects Items[1] instead.
        /// </summary>
        private Color NightModeColorRed = Color.FromArgb(255, 255, 0, 0);
        private Color NightModeColorGreen = Color.FromArgb(255, 0, 255, 0);
        private Color NightModeColorBlue = Color.FromArgb(255, 0, 0, 255);

        /// <summary>
        /// Working copy of the settings. The constructor replaces it through the out parameter, and
        /// each handler mutates it and saves the whole object, so every save carries the latest
        /// value of every field.
        /// </summary>
        StandbyScreenSettings                   _standbyScreenSettings = new StandbyScreenSettings();
        /// <summary>
        /// Bound once as the pinboard ItemsSource. SetupPinboard edits this same list in place
        /// rather than replacing it, so the binding keeps pointing at the current entries.
        /// </summary>
        List<ContentProviderInfo>               _pinboardProviderList = new List<ContentProviderInfo>();
        /// <summary>
        /// Provider selected when the pinboard was last filled; OnNavigatingFrom compares it by
        /// reference with the current selection to decide whether to report a change.
        /// </summary>
        ContentProviderInfo                     _initialPinboardProvider;
        /// <summary>
        /// Charging switch state at load time, used as the baseline for the analytics report.
        /// </summary>
        Boolean                                 _initialAlwaysOnChargingMode;
        /// <summary>
        /// Guards the one-time setup in OnNavigatedTo; it is set on the first arrival after a
        /// successful start.
        /// </summary>
        Boolean                                 _isInitialized = false;
        /// <summary>
        /// True only when the API object exists and GetStandbyScreenSettings returned Ok without
        /// throwing; every other path leaves the controls disabled.
        /// </summary>
        Boolean                                 _initSucceeded = false;


        public MainPage()
        {
            InitializeComponent();

            AppAnalytics.CurrentScreen = "SettingsScreen";

            // App.standbyScreenApi is shared, so only the first page instance creates it and later
            // instances reuse it.
            if (null == App.standbyScreenApi)
            {
                try
                {
                    // Any exception from the constructor is swallowed, leaving the API object
                    // null; the check below then reports failure.
                    App.standbyScreenApi = new StandbyScreen(StandbyScreen.GetCurrentApplicationGuid(), ApiAuthenticationToken);
                    _initSucceeded = true;
                }
                catch (StandbyScreenNotAvailableException)
                {
                }
                catch (Exception)
                {
                }
            }
            
            // Recomputed from the shared field, so an API object created by an earlier page
            // instance also counts as success.
            _initSucceeded = (null != App.standbyScreenApi);

            StandbyScreenReturnCode result = StandbyScreenReturnCode.Ok;
            // If the API object is still null, the call throws, and the catch treats that the same
            // as disabled access.
            try
            {
                result = App.standbyScreenApi.GetStandbyScreenSettings(out _standbyScreenSettings);
            }
            catch(Exception)
            {
                _initSucceeded = false;
                result = StandbyScreenReturnCode.AccessDisabled;
            }
            if (StandbyScreenReturnCode.Ok != result)
            {
                _initSucceeded = false;
            }
            
            // Bound before any entries exist; SetupPinboard fills the list later from
            // OnNavigatedTo.
            PinboardContentList.ItemsSource = _pinboardProviderList;

            NightModeSelector.HeaderText = AppResources.NwwpDisplaytouchsettingsNightModeText;
            NightModeSelector.Tag = PickerType.DarkMode;
            NightModeSelector.SelectionChanged += CustomListPicker_SelectionChanged;
            // SetupNightModeControl asks the API which features are supported, so it can only run
            // once the API is known to work.
            if (_initSucceeded)
            {
                SetupNightModeControl();
            }

            StandbyScreenModeList.HeaderText = AppResources.NwwpDisplaytouchsettingsStandbyScreenText;
            StandbyScreenModeList.Tag = PickerType.LPMMode;
            StandbyScreenModeList.SelectionChanged += CustomListPicker_SelectionChanged;

            TimePickerPage.DoneButtonText = AppResources.NwwpDisplaytouchsettingsDoneButtonIconText;
            TimePickerPage.CancelButtonText = AppResources.NwwpDisplaytouchsettingsCancelButtonIconText;

            // The resource string is compared with the enum name, so only the exact text
            // "LeftToRight" gives left-to-right layout; any other value gives right-to-left.
            if (AppResources.ResourceFlowDirection == FlowDirection.LeftToRight.ToString())
            {
                TimePickerPage.flowDirection = FlowDirection.LeftToRight;
            }
            else
            {
                TimePickerPage.flowDirection = FlowDirection.RightToLeft;
            }

            StartTime.HeaderText = AppResources.NwwpDisplaytouchsettingsStartTimeText;
            StartTime.Tag = TimeType.DarkModeStart;

            // Start and end share the one TimePickerPage, so its title is set each time one of
            // them gets focus.
            StartTime.GotFocus += (o, e) =>
                {
                    String title = AppResources.NwwpDisplaytouchsettingsSelectStartTimeHeaderText;
                    // as cannot bind directly, trigger update to TimePicker manually
                    TimePickerPage.PageTitle = title;
                    TimePickerPage.PageTitle = title;
                };
            StartTime.ValueChanged += Time_ValueChanged;

            EndTime.HeaderText = AppResources.NwwpDisplaytouchsettingsEndTimeText;
            EndTime.Tag = TimeType.DarkModeEnd;

            EndTime.GotFocus += (o, e) =>
                {
                    String title = AppResources.NwwpDisplaytouchsettingsSelectEndTimeHeaderText;
                    // as cannot bind directly, trigger update to TimePicker manually
                    TimePickerPage.PageTitle = title;
                    TimePickerPage.PageTitle = title;
                };
            EndTime.ValueChanged += Time_ValueChanged;

            // if HD then set fonts needed
            Object size;

            // The property comes back boxed as an object, hence the cast to Size before comparing.
            Boolean available = DeviceExtendedProperties.TryGetValue("PhysicalScreenResolution", out size);
            if (available)
            {
                // Smaller fonts and HD templates are used only for exactly 1080 by 1920; any other
                // resolution, or a missing property, keeps the defaults.
                if ((Size)size == new Size(1080, 1920))
                {
                    ResizeFonts();
                }
            }
        }

        /// <summary>
        /// Used when initialization failed: the pickers, switch and times stay visible but cannot
        /// be changed, while the pinboard panel is hidden.
        /// </summary>
        private void DisableControls()
        { 
            StandbyScreenModeList.IsEnabled = false;
            AlwaysOnCharging.IsEnabled = false;
            PinboardSettingsPanel.Visibility = Visibility.Collapsed;
            NightModeSelector.IsEnabled = false;
            StartTime.IsEnabled = false;
            EndTime.IsEnabled = false;
        }
        private void ResizeFonts()
        {
            // Scales by 0.8, so a font size of 25 becomes 20.
            IntroText.FontSize *= (20.0 / 25.0); // so it fits better on WVGA - full scale default font size is 25

            AlwaysOnCharging.HeaderTemplate = (DataTemplate)Resources["SwitchHeaderTemplateHD"];
            AlwaysOnCharging.ContentTemplate = (DataTemplate)Resources["SwitchContentTemplateHD"];
            
            PinboardContentList.HeaderTemplate = (DataTemplate)Resources["SwitchHeaderTemplateHD"];
        }

        /// <summary>
        /// The pinboard is refreshed on every arrival, while the other controls are filled only
        /// once and only when init succeeded.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            AppAnalytics.CurrentScreen = "MainPage";

            if (_initSucceeded)
            {
                // Runs on every arrival, because providers may be installed or removed while the
                // page is away.
                InitializePinboard();

                // Runs only when the navigation came from outside the app and setup has not run
                // yet. The order matters: picker entries must exist before InitializeStandby
                // selects one by value and UpdateTileText reads it, and the charging panel is set
                // up before the switch is filled.
                if (!e.IsNavigationInitiator && !_isInitialized)
                {
                    SetupStandbyScreenMode();
                    InitializeStandby();
                    SetupAlwaysOnCharging();
                    InitializeAlwaysOnCharging();
                    InitializeNightMode();
                    
                    try
                    {
                        // A true result means updates were applied and a restart is needed; any
                        // exception shows a failure message instead.
                        if (ServiceUpdater.ProcessServiceUpdates())
                        {
                            MessageBox.Show("!Glance features were updated. Please restart the device for the changes to take effect.");
                        }
                    }
                    catch(Exception)
                    {
                        MessageBox.Show("!Failed to process Glance feature updates");
                    }
                }

                // Set whenever init succeeded, whether or not the block above ran, so later
                // arrivals skip the one-time setup.
                _isInitialized = true;
            }
            else
            {
                DisableControls();
            }
        }

        /// <summary>
        /// Reports only when the navigation was not started by the app, and only then calls the
        /// base method.
        /// </summary>
        protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            if (!e.IsNavigationInitiator)
            {
                List<String> list = new List<string>();

                // Each picker is handed the event format and the shared list so it can add its own
                // change entries.
                StandbyScreenModeList.ReportChanges(AppAnalytics.EventFormat, list);
                NightModeSelector.ReportChanges(AppAnalytics.EventFormat, list);

                // also need to provide specific handling for input types that cannot report their own changes
                if (AlwaysOnCharging.IsChecked != _initialAlwaysOnChargingMode)
                {
                    String newChargingMode;

                    // The new switch state is reported as "1" for on and "0" for off.
                    if (AlwaysOnCharging.IsChecked.Value)
                    {
                        newChargingMode = "1";
                    }
                    else
                    {
                        newChargingMode = "0";
                    }

                    list.Add( String.Format(AppAnalytics.EventFormat, "AlwaysOnChargingkMode", newChargingMode) );
                }
                // Compared by reference, not by Equals, so only a different list instance from the
                // one selected at load counts as a change; a null selection is never reported.
                ContentProviderInfo newPBProvider = (ContentProviderInfo)PinboardContentList.SelectedItem;
                if (null != newPBProvider && (object)_initialPinboardProvider != (object)newPBProvider)
                {
                    list.Add(String.Format(AppAnalytics.EventFormat, "PinboardContentProvider", newPBProvider.Name));
                }

                // All collected entries go out in one call, which also runs when the list is
                // empty.
                AppAnalytics.ReportEvents(list);

                base.OnNavigatingFrom(e);
            }
        }

        /// <summary>
        /// Fills four entries whose values are the StandbyScreenMode values cast to int;
        /// InitializeStandby and the selection handler rely on that mapping. The timeout entry
        /// formats SwitchOffTimeout into both its label and its info text.
        /// </summary>
        private void SetupStandbyScreenMode()
        {
            StandbyScreenModeList.Items.Clear();
            StandbyScreenModeList.Items.Add(new MultiValueItem(NightModeOff, AppResources.NwwpDisplaytouchsettingsStandbyScreenOffText, (int)StandbyScreenMode.Off, String.Empty));
            StandbyScreenModeList.Items.Add(new MultiValueItem("Quick", AppResources.NwwpDisplaytouchsettingsStandbyScreenQuickText, (int)StandbyScreenMode.QuickOnly, AppResources.NwwpDisplaytouchsettingsStandbyScreenQuickInfoText));

            String switchOffText = String.Format(AppResources.NwwpDisplaytouchsettingsStandbyScreenOnText, _standbyScreenSettings.SwitchOffTimeout);
            String infoText = String.Format(AppResources.NwwpDisplaytouchsettingsStandbyScreenSwitchIfIdleText, _standbyScreenSettings.SwitchOffTimeout);

            StandbyScreenModeList.Items.Add(new MultiValueItem("Timeout", switchOffText, (int)StandbyScreenMode.Intermittent, infoText));
            StandbyScreenModeList.Items.Add(new MultiValueItem("AlwaysOn", AppResources.NwwpDisplaytouchsettingsStandbyScreenAlwaysOnText, (int)StandbyScreenMode.AlwaysOn, AppResources.NwwpDisplaytouchsettingsStandbyScreenInfoText));
        }
        /// <summary>
        /// The charging panel shows only when the feature is supported and the mode is QuickOnly or
        /// Intermittent; Off and AlwaysOn hide it.
        /// </summary>
        private void SetupAlwaysOnCharging()
        {
            if (App.standbyScreenApi.IsFeatureSupported(APIFeature.SettingSceneAlwaysOn))
            {
                if (StandbyScreenMode.QuickOnly == _standbyScreenSettings.Mode || StandbyScreenMode.Intermittent == _standbyScreenSettings.Mode)
                {
                    AlwaysOnChargingPanel.Visibility = Visibility.Visible;
                }
                else
                {
                    AlwaysOnChargingPanel.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                AlwaysOnChargingPanel.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Syncs _pinboardProviderList with the providers the API reports, keeping a leading "off"
        /// entry. For example, cached [off, A, B] and reported [B, C] give [off, A, B, C] after the
        /// add loop and [off, B, C] after the remove loop. A null or empty report, or a missing
        /// feature, hides the panel instead.
        /// </summary>
        private void SetupPinboard()
        {
            if (App.standbyScreenApi.IsFeatureSupported(APIFeature.SceneContent))
            {
                try
                {
                    List<ContentProviderInfo> pinboardProviderList = (List<ContentProviderInfo>)App.standbyScreenApi.GetAppGraphicProviderList();
                    if (null != pinboardProviderList)
                    {
                        if (pinboardProviderList.Count > 0) // if count = 0 the hide the feature
                        {
                            // The "off" entry has Guid.Empty and is added only when absent. When
                            // the list starts empty it goes in first, which is why index 0 is the
                            // "off" entry.
                            if (!_pinboardProviderList.Any(x => x.Guid == Guid.Empty))
                            {
                                _pinboardProviderList.Add(new ContentProviderInfo(Guid.Empty, AppResources.NwwpDisplaytouchsettingsPinboardOffText, String.Empty));
                            }
                            foreach (ContentProviderInfo provider in pinboardProviderList)
                            {
                                if (!_pinboardProviderList.Contains(provider))
                                {
                                    _pinboardProviderList.Add(provider);
                                }
                            }
                            // Iterates over a copy, because removing from the list being
                            // enumerated would throw.
                            foreach (ContentProviderInfo provider in _pinboardProviderList.ToList())
                            {
                                if (  !pinboardProviderList.Contains(provider) 
                                    && provider.Guid != Guid.Empty
                                   )
                                {
                                    // Entries the API no longer reports are dropped, except the
                                    // "off" entry.
                                    _pinboardProviderList.Remove(provider);
                                }
                            }
                        }
                        else
                        {
                            PinboardSettingsPanel.Visibility = Visibility.Collapsed;
                        }
                     }
                     else
                     {
                        PinboardSettingsPanel.Visibility = Visibility.Collapsed;
                    }
                }
                catch(Exception ex)
                {
                    // A failing call is logged and the panel is left as it was.
                    LogError("GetAppGraphicProviderListFail", ex);
                }
            }
            else
            {
                PinboardSettingsPanel.Visibility = Visibility.Collapsed;
            }
        }
        
        /// <summary>
        /// Builds either "off" plus three colored entries or "off" plus one scheduled entry,
        /// depending on feature support. In both cases index 0 is "off" and index 1 is a scheduled
        /// entry, which InitializeNightMode relies on for its fallbacks.
        /// </summary>
        private void SetupNightModeControl()
        {
            NightModeSelector.Items.Clear();

            NightModeSelector.Items.Add(new MultiValueItem(NightModeOff, AppResources.NwwpDisplaytouchsettingsNightModeOffText, (int)AppNightMode.Off, AppResources.NwwpDisplaytouchsettingsNightModeInfoText));
            if (App.standbyScreenApi.IsFeatureSupported(APIFeature.SetTimeCustomColor))
            {
                NightModeSelector.Items.Add(new MultiValueItem(NightModeRed, AppResources.NwwpDisplaytouchsettingsNightModeRedText, (int)AppNightMode.ScheduledRed, AppResources.NwwpDisplaytouchsettingsNightModeInfoText));
                NightModeSelector.Items.Add(new MultiValueItem(NightModeGreen, AppResources.NwwpDisplaytouchsettingsNightModeGreenText, (int)AppNightMode.ScheduledGreen, AppResources.NwwpDisplaytouchsettingsNightModeInfoText));
                NightModeSelector.Items.Add(new MultiValueItem(NightModeBlue, AppResources.NwwpDisplaytouchsettingsNightModeBlueText, (int)AppNightMode.ScheduledBlue, AppResources.NwwpDisplaytouchsettingsNightModeInfoText));
            }
            else
            {
                NightModeSelector.Items.Add(new MultiValueItem(NightModeOn, AppResources.NwwpDisplaytouchsettingsNightModeSetTimeText, (int)AppNightMode.Scheduled, AppResources.NwwpDisplaytouchsettingsNightModeInfoText));
            }
        }

        private void InitializeStandby()
        {
            // if Settings are empty then use these defaults, it should be always the case
            try
            {
                // DrawElements is set and the settings are saved before anything is read from
                // them; a failed save is only logged, and the page still continues with the
                // in-memory values.
                _standbyScreenSettings.DrawElements = 7;
                App.standbyScreenApi.SetStandbyScreenSettings(_standbyScreenSettings);
            }
            catch (Exception ex) // throws an exception when app is in Trust Level...
            {
                LogError("SetClockAndNotificationsFail", ex);
            }

            // Selects the entry whose value equals the current mode, using the values given in
            // SetupStandbyScreenMode.
            StandbyScreenModeList.InitItemValue = (int)_standbyScreenSettings.Mode;
            StandbyScreenModeList.Initialize();

            // These visibility rules match the LPMMode branch of
            // CustomListPicker_SelectionChanged, so the load state and the state after a user
            // change agree.
            if (_standbyScreenSettings.Mode == StandbyScreenMode.Off)
            {
                ContentSettingsPanel.Visibility = Visibility.Collapsed;
                AlwaysOnChargingPanel.Visibility = Visibility.Collapsed;
            }
            else
            {
                if (_standbyScreenSettings.Mode == StandbyScreenMode.AlwaysOn)
                {
                    AlwaysOnChargingPanel.Visibility = Visibility.Collapsed;
                }
                else
                {
                    if (App.standbyScreenApi.IsFeatureSupported(APIFeature.SettingSceneAlwaysOn))
                    {
                        AlwaysOnChargingPanel.Visibility = Visibility.Visible;
                    }
                }

                ContentSettingsPanel.Visibility = Visibility.Visible;
                if (_standbyScreenSettings.NightMode == NightMode.Enabled)
                {
                    SetTimePanel.Visibility = Visibility.Visible;
                }
                else
                {
                    SetTimePanel.Visibility = Visibility.Collapsed;
                }

                NightModeSelector.IsEnabled = true;
                StartTime.IsEnabled = true;
                EndTime.IsEnabled = true;
            }
            // Runs after Initialize, so the tile title comes from the entry just selected.
            UpdateTileText();
        }

        private void InitializeAlwaysOnCharging()
        {
            // Sets the switch and its label from the saved flag.
            AlwaysOnCharging.IsChecked = _standbyScreenSettings.AlwaysOnInCharger;
            
            if (AlwaysOnCharging.IsChecked.Value)
            {
                AlwaysOnCharging.Content = AppResources.NwwpDisplaytouchsettingsChargingOnText;
            }
            else
            {
                AlwaysOnCharging.Content = AppResources.NwwpDisplaytouchsettingsChargingOffText;
            }
            // Baseline for OnNavigatingFrom.
            _initialAlwaysOnChargingMode = _standbyScreenSettings.AlwaysOnInCharger;
        }

        private void InitializePinboard()
        {
            // Detached so the selection made below is not sent back to the API as a user change;
            // it is reattached at the end.
            PinboardContentList.SelectionChanged -= PinboardContent_SelectionChanged;

            SetupPinboard(); // always run though as PB Providers maybe installed or uninstalled in the background

            if (_pinboardProviderList.Count > 0)
            {
                // Stays Guid.Empty if the call fails, which then matches the "off" entry.
                Guid appGuid = Guid.Empty;
                try
                {
                     appGuid = App.standbyScreenApi.GetCurrentAppGraphicProvider();
                }
                catch (Exception ex)
                {
                    LogError("GetCurrentAppGraphicProviderFail", ex);
                }

                // Null when the current provider is not in the list, for example when it was
                // removed.
                _initialPinboardProvider = _pinboardProviderList.FirstOrDefault(x => x.Guid == appGuid);

                if (null != _initialPinboardProvider)
                {
                    PinboardContentList.SelectedItem = _initialPinboardProvider;
                }
                else
                {
                    // Falls back to index 0, the "off" entry.
                    PinboardContentList.SelectedIndex = 0;
                }

                // The button that opens the provider app shows only for a real provider, never for
                // the "off" entry.
                if (_pinboardProviderList[PinboardContentList.SelectedIndex].Guid == Guid.Empty)
                {
                    OpenFooterAppButton.Visibility = Visibility.Collapsed;
                }
                else
                {
                    OpenFooterAppButton.Visibility = Visibility.Visible;
                }
            }
            else
            {
                PinboardSettingsPanel.Visibility = Visibility.Collapsed;
            }

            PinboardContentList.SelectionChanged += PinboardContent_SelectionChanged;
        }

        /// <summary>
        /// Loads the stored start and end times into the time controls, then maps the saved night
        /// mode and color to a picker entry.
        /// </summary>
        private void InitializeNightMode()
        {
            StartTime.InitHour = _standbyScreenSettings.NightModeStartHour;
            StartTime.InitMinute = _standbyScreenSettings.NightModeStartMinute;

            EndTime.InitHour = _standbyScreenSettings.NightModeEndHour;
            EndTime.InitMinute = _standbyScreenSettings.NightModeEndMinute;

            StartTime.Initialize();
            EndTime.Initialize();

            MultiValueItem currentSelectedValue = null;

            // In color mode an enabled night mode picks the entry matching the stored color; for
            // example, a stored (255, 0, 255, 0) selects the green entry.
            if (App.standbyScreenApi.IsFeatureSupported(APIFeature.SetTimeCustomColor))
            {
                // Map current SDK values into static array values
                if (_standbyScreenSettings.NightMode != NightMode.Disabled)
                {
                    if (_standbyScreenSettings.NightModeCustomColor == NightModeColorRed)
                    {
                        currentSelectedValue = NightModeSelector.Items.FirstOrDefault(x => x.Value == (int)AppNightMode.ScheduledRed);
                    }
                    else if (_standbyScreenSettings.NightModeCustomColor == NightModeColorGreen)
                    {
                        currentSelectedValue = NightModeSelector.Items.FirstOrDefault(x => x.Value == (int)AppNightMode.ScheduledGreen);
                    }
                    else if (_standbyScreenSettings.NightModeCustomColor == NightModeColorBlue)
                    {
                        currentSelectedValue = NightModeSelector.Items.FirstOrDefault(x => x.Value == (int)AppNightMode.ScheduledBlue);
                    }
                    else
                    {
                        // An unmatched or null color falls back to the first colored entry, which
                        // is the red one in this mode.
                        currentSelectedValue = NightModeSelector.Items[1]; // fallback value
                    }
                }
                else
                {
                    currentSelectedValue = NightModeSelector.Items[0]; // "off"
                }
            }
            else
            {
                if (_standbyScreenSettings.NightMode != NightMode.Disabled)
                {
                    // Without color support, any value other than Disabled selects the single
                    // scheduled entry.
                    currentSelectedValue = NightModeSelector.Items[1];
                }
                else
                {
                    currentSelectedValue = NightModeSelector.Items[0]; // "off"
                }
            }

            // The picker selects by value, so the entry found above is passed through its Value.
            NightModeSelector.InitItemValue = currentSelectedValue.Value;
            NightModeSelector.Initialize();

            // The time panel shows only for NightMode.Enabled; any other value hides it.
            if (_standbyScreenSettings.NightMode == NightMode.Enabled)
            {
                SetTimePanel.Visibility = Visibility.Visible;
            }
            else
            {
                SetTimePanel.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Shared by both pickers; the Tag set in the constructor chooses the branch. A null item
        /// hides the relevant panel without saving.
        /// </summary>
        private void CustomListPicker_SelectionChanged(object sender, MultiValueItem item)
        {
            PickerType? type = (PickerType)(sender as CustomMultiValueControl).Tag;
            if (type.HasValue)
            {
                switch (type.Value)
                {
                    case PickerType.LPMMode:
                        if (null != item)
                        {
                            switch (item.Value)
                            {
                                // Off hides both panels, AlwaysOn shows content but hides
                                // charging, and QuickOnly or Intermittent show content plus
                                // charging when the feature is supported.
                                case (int)StandbyScreenMode.Off:
                                    ContentSettingsPanel.Visibility = Visibility.Collapsed;
                                    AlwaysOnChargingPanel.Visibility = Visibility.Collapsed;
                                    break;
                                case (int)StandbyScreenMode.AlwaysOn:
                                    ContentSettingsPanel.Visibility = Visibility.Visible;
                                    AlwaysOnChargingPanel.Visibility = Visibility.Collapsed;
                                    break;
                                default:
                                    ContentSettingsPanel.Visibility = Visibility.Visible;
                                    if (App.standbyScreenApi.IsFeatureSupported(APIFeature.SettingSceneAlwaysOn))
                                    {
                                        AlwaysOnChargingPanel.Visibility = Visibility.Visible;
                                    }
                                    break;
                            }
                            // For any mode but Off, the time panel follows the current night mode
                            // and the night controls are re-enabled.
                            if (item.Value != (int)StandbyScreenMode.Off)
                            {
                                if (_standbyScreenSettings.NightMode == NightMode.Enabled)
                                {
                                    SetTimePanel.Visibility = Visibility.Visible;
                                }
                                else
                                {
                                    SetTimePanel.Visibility = Visibility.Collapsed;
                                }

                                NightModeSelector.IsEnabled = true;
                                StartTime.IsEnabled = true;
                                EndTime.IsEnabled = true;
                            }

                            // The picker value is cast back to StandbyScreenMode, and the whole
                            // settings object is saved.
                            _standbyScreenSettings.Mode = (StandbyScreenMode)item.Value;
                            App.standbyScreenApi.SetStandbyScreenSettings(_standbyScreenSettings);
                        }
                        else
                        {
                            ContentSettingsPanel.Visibility = Visibility.Collapsed;
                        }

                        // The tile title is refreshed even when no item is selected.
                        UpdateTileText();
                        break;

                    case PickerType.DarkMode:
                        
                        if (null != item)
                        {
                            switch (item.Value)
                            {
                                case (int)AppNightMode.Scheduled:
                                case (int)AppNightMode.ScheduledRed:
                                case (int)AppNightMode.ScheduledGreen:
                                case (int)AppNightMode.ScheduledBlue:
                                    // Every scheduled value, colored or not, turns night mode on
                                    // and shows the time panel; anything else turns it off.
                                    _standbyScreenSettings.NightMode = NightMode.Enabled;
                                    SetTimePanel.Visibility = Visibility.Visible;
                                    break;
                                default:
                                    _standbyScreenSettings.NightMode = NightMode.Disabled;
                                    SetTimePanel.Visibility = Visibility.Collapsed;
                                    break;
                            }

                            // The color is null for Off and for the plain scheduled entry. Picking
                            // the green entry, for example, sets Enabled and (255, 0, 255, 0).
                            Nullable<Color> customColor = null;

                            switch (item.Value)
                            {
                                case (int)AppNightMode.ScheduledBlue:
                                    customColor = NightModeColorBlue;
                                    break;
                                case (int)AppNightMode.ScheduledGreen:
                                    customColor = NightModeColorGreen;
                                    break;
                                case (int)AppNightMode.ScheduledRed:
                                    customColor = NightModeColorRed;
                                    break;
                                default:
                                    customColor = null;
                                    break;
                            }
                            _standbyScreenSettings.NightModeCustomColor = customColor;

                            App.standbyScreenApi.SetStandbyScreenSettings(_standbyScreenSettings);
                        }
                        else
                        {
                            SetTimePanel.Visibility = Visibility.Collapsed;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Writes the chosen hour and minute into the start or end fields, chosen by the control's
        /// Tag, and saves the whole settings object.
        /// </summary>
        private void Time_ValueChanged(object sender, int hour, int minute)
        {
            TimeType? type = (TimeType)(sender as CustomTimeValueControl).Tag;

            if (type.HasValue)
            {
                switch (type.Value)
                {
                    case TimeType.DarkModeStart:
                        _standbyScreenSettings.NightModeStartHour = hour;
                        _standbyScreenSettings.NightModeStartMinute = minute;
                        App.standbyScreenApi.SetStandbyScreenSettings(_standbyScreenSettings);
                        break;

                    case TimeType.DarkModeEnd:
                        _standbyScreenSettings.NightModeEndHour = hour;
                        _standbyScreenSettings.NightModeEndMinute = minute;
                        App.standbyScreenApi.SetStandbyScreenSettings(_standbyScreenSettings);
                        break;
                }
            }
        }
        
        /// <summary>
        /// Uses only the first newly selected provider, tells the API to make it current, and shows
        /// or hides the open-app button; a failure shows the exception text in a message box.
        /// </summary>
        private void PinboardContent_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                ContentProviderInfo item = (ContentProviderInfo)e.AddedItems[0];
                
                try
                {
                    App.standbyScreenApi.SetCurrentAppGraphicProvider(item.Guid);

                    if (item.Guid == Guid.Empty)
                    {
                        OpenFooterAppButton.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        OpenFooterAppButton.Visibility = Visibility.Visible;
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.ToString());
                }
            }
        }

        /// <summary>
        /// Updates the switch label and saves the charging flag as on.
        /// </summary>
        private void AlwaysOnCharging_Checked(object sender, RoutedEventArgs e)
        {
            AlwaysOnCharging.Content = AppResources.NwwpDisplaytouchsettingsChargingOnText;

            _standbyScreenSettings.AlwaysOnInCharger = true;
            App.standbyScreenApi.SetStandbyScreenSettings(_standbyScreenSettings);
        }

        /// <summary>
        /// Updates the switch label and saves the charging flag as off.
        /// </summary>
        private void AlwaysOnCharging_Unchecked(object sender, RoutedEventArgs e)
        {
            AlwaysOnCharging.Content = AppResources.NwwpDisplaytouchsettingsChargingOffText;

            _standbyScreenSettings.AlwaysOnInCharger = false;
            App.standbyScreenApi.SetStandbyScreenSettings(_standbyScreenSettings);
        }

        /// <summary>
        /// Asks the API to launch the current provider's app; any exception text is shown to the
        /// user.
        /// </summary>
        private void OpenFooterAppButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                App.standbyScreenApi.LaunchAppProviderApp();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }
        
        /// <summary>
        /// The selected mode's text becomes the tile title. Nothing happens when the selection is
        /// not a non-blank string. The first active tile is updated; a new tile pointing at this
        /// page is created only when none exists.
        /// </summary>
        private void UpdateTileText()
        {
            Microsoft.Phone.Shell.StandardTileData tileData = new Microsoft.Phone.Shell.StandardTileData();
            String item = StandbyScreenModeList.MultiValue.SelectedItem as String;
            if (!String.IsNullOrWhiteSpace(item))
            {
                tileData.Title = item;
                // get current tile - do this each time rather than storing reference, as may be stale.
                Microsoft.Phone.Shell.ShellTile tile = Microsoft.Phone.Shell.ShellTile.ActiveTiles.FirstOrDefault();
                if (null != tile)
                {
                    tile.Update(tileData);
                }
                else
                {
                    Microsoft.Phone.Shell.ShellTile.Create(new Uri("/Pages/MainPage.xaml", UriKind.Relative), tileData);
                }
            }
        }

        /// <summary>
        /// Sends an exception's HResult and message, plus inner exception details when the inner
        /// message is not blank, to the analytics log under the current screen name. That name is
        /// "SettingsScreen" before the first arrival and "MainPage" afterwards.
        /// </summary>
        private void LogError(String EventName, Exception ex)
        {
            AnalyticsCustomParameters parameters = new AnalyticsCustomParameters();

            parameters.Add("HResult", ex.HResult);
            if (!String.IsNullOrWhiteSpace(ex.Message))
            {
                parameters.Add("Message", ex.Message);
            }

            if ((ex.InnerException != null) && (!String.IsNullOrWhiteSpace(ex.InnerException.Message)))
            {
                parameters.Add("InnegHResult", ex.InnerException.HResult);
                parameters.Add("InnerExceptionMessage", ex.InnerException.Message);
            }

            AppAnalytics.Logging.LogError(AppAnalytics.CurrentScreen, EventName, parameters);
        }
    }
}
