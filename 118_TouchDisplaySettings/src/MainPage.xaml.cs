/*
 * Builds a settings page whose toggles and panels appear only for display features that
 * App.DisplaySettingsClient reports as supported or configured. The constructor sets the texts,
 * runs a one-time setup guarded by a flag in isolated storage, and applies a zoom factor. Each
 * navigation to the page sets the text direction and may record the launch version and show a
 * notice in the background. It then calls InitializeDisplaySettings to decide what is visible and
 * to restore the smart cover switch. Leaving the page sends the toggle changes to analytics under
 * App.currentScreen.
 */
using DisplaySettingsLibrary;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Nokia.Analytics;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Navigation;

namespace TouchDisplaySettings
{
    public partial class MainPage : PhoneApplicationPage
    {
        /// <summary>
        /// Only the presence of this key is checked, never its value. A different key string makes
        /// the one-time setup run again once on every device.
        /// </summary>
        private const string ColorDataCopiedKey = "ColorDataCopied_v9_1";
        /// <summary>
        /// Stored under the key as a marker; nothing here reads it back.
        /// </summary>
        private const int ColorDataCopyDone = 1;

        public MainPage()
        {
            InitializeComponent();

            // Tilt effect for buttons (inherited HW UI guideline)
            TiltEffect.TiltEffect.SetIsTiltEnabled(this, true);

            // Dynamically initialize sunlight readability control.
            SunlightReadability.HeaderText = RESX.AppResources.NwwpDisplaytouchsettingsSunlightReadabilityText;
            SunlightReadability.Description = RESX.AppResources.NwwpDisplaytouchsettingsFeatureHelpsReadabilityText;
            SunlightReadability.StateLabelChecked = RESX.AppResources.NwwpDisplaytouchsettingsSunlightReadabilityOnText;
            SunlightReadability.StateLabelUnchecked = RESX.AppResources.NwwpDisplaytouchsettingsSunlightReadabilityOffText;
            SunlightReadability.Feature = DisplaySettingsFeature.DisplaySettingSunlightReadability;

            // Dynamically initialize battery saver brightness control.
            BatterySaverBrightness.HeaderText = RESX.AppResources.NwwpDisplaytouchsettingsBatterySaverBrightnessText;
            BatterySaverBrightness.Description = RESX.AppResources.NwwpDisplaytouchsettingsFeatureHelpsBatteryLifeText;
            BatterySaverBrightness.StateLabelChecked = RESX.AppResources.NwwpDisplaytouchsettingsBatterySaverBrightnessOnText;
            BatterySaverBrightness.StateLabelUnchecked = RESX.AppResources.NwwpDisplaytouchsettingsBatterySaverBrightnessOffText;
            BatterySaverBrightness.Feature = DisplaySettingsFeature.DisplayBatterySaverBrightness;

            // Brightness and colour profile entries.
            BrightnessHeader.Text = RESX.AppResources.NwwpDisplaytouchsettingsBrigtnessHeaderText;
            BrightnessButtonHeader.Text = RESX.AppResources.NwwpDisplaytouchsettingsBrightnessDescriptionText;
            BrightnessButton.Content = RESX.AppResources.NwwpDisplaytouchsettingsAdjustButtonText;
            ColorProfileHeader.Text = RESX.AppResources.NwwpDisplaytouchsettingsColourProfileHeaderText;
            AdjustButtonHeader.Text = RESX.AppResources.NwwpDisplaytouchsettingsAdjustColoursFurtherText;
            AdjustButton.Content = RESX.AppResources.NwwpDisplaytouchsettingsColorProfileAdjustButtonText;

            // Establish first time launch        
            try
            {
                // The flag is added only after both InstallApps and CopyColorData return. If
                // either throws, the flag stays unset, so the setup is tried again the next time
                // the page is constructed.
                if (!IsolatedStorageSettings.ApplicationSettings.Contains(ColorDataCopiedKey))
                {
                    AppInstaller.InstallApps();
                    AppInstaller.CopyColorData();
                    IsolatedStorageSettings.ApplicationSettings.Add(ColorDataCopiedKey, ColorDataCopyDone);
                    // Persists the flag at once rather than waiting for the application to close.
                    IsolatedStorageSettings.ApplicationSettings.Save();
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so a failed setup does not stop the page
                // from being built.
                Logging.LogError("MainPage.InstallEmbeddedApps(): color data copy failed.", ex);

                // Nokia.Analytics
                AnalyticsCustomParameters customParameters = new AnalyticsCustomParameters();
                customParameters.Add("Exception", ex.ToString());
                App.Analytics.Logging.LogError("MainPage", "Color data copy exception", customParameters);
            }

            // The zoom is changed only when the raw scale is above 1.0. For example, 1.5 sets
            // ZoomFactor to 1.5, while 1.0 or less leaves the control's default.
            double absoluteScale = ScreenSizeSupport.DisplayInformationEx.Default.AbsoluteScaleFactorBeforeNormalizing;
            if (absoluteScale > 1.0 && ZoomFactor != null)
                ZoomFactor.ZoomFactor = absoluteScale;
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            Logging.LogInfo("MainPage.OnNavigatedTo().");

            base.OnNavigatedTo(e);

            App.currentScreen = "MainPage";
        // Only these three exact culture names switch to right-to-left. Any other name, including
        // other regions of the same languages, gets left-to-right.
        string selected_lang = System.Globalization.CultureInfo.CurrentUICulture.Name;
            if (selected_lang == "ar-SA" || selected_lang == "he-IL" || selected_lang == "fa-IR")
                LayoutRoot.FlowDirection = FlowDirection.RightToLeft;
            else
                LayoutRoot.FlowDirection = FlowDirection.LeftToRight;

            // track last launch version
            if (Utils.ApiVersion.CompareTo(new Version(1, 5)) <= 0 && App.LastLaunchAppVersion.CompareTo(new Version(3, 1)) < 0)
            {
                // This block runs only while the API version is at most 1.5 and the stored last
                // launch version is below 3.1. Once a version of 3.1 or higher is stored, later
                // navigations skip it.
                Version currentAppVersion;
                // The feature string is normalised before parsing. For example, "3, 1" becomes "3.
                // 1" and then "3.1". A string that still fails to parse is stored as 0.0, which
                // keeps this block active on later visits.
                if (!Version.TryParse(App.DisplaySettingsClient.GetFeatureStringValue(DisplaySettingsFeature.DisplayAppVersion).Replace(',', '.').Replace(" ", ""), out currentAppVersion))
                {
                    currentAppVersion = new Version(0, 0);
                }

                App.LastLaunchAppVersion = currentAppVersion;

                // The work runs on a background worker so the one-second wait does not block the
                // UI thread.
                var w = new BackgroundWorker();
                w.DoWork += (object s, DoWorkEventArgs args) =>
                {
                    // The wait happens only when the Aurora display check is false. The message
                    // below is shown only when it is true.
                    if (!Utils.IsAuroraDisplay)
                    {
                        // Note: Touch client seems to be started after the app. Wait a second.
                        Thread.Sleep(1000);
                    }
                    if (Utils.IsAuroraDisplay)
                    {
                        // Get into UI thread.
                        Dispatcher.BeginInvoke(() =>
                        {
                            MessageBox.Show(RESX.AppResources.NwwpDisplaytouchprofileupdatedparagraphText, RESX.AppResources.NwwpDisplaytouchprofileupdatedheaderText, MessageBoxButton.OK);
                        });
                    }
                };
                w.RunWorkerAsync();
            }

            // This runs on every navigation to the page, so visibility and the smart cover state
            // are refreshed when the user returns from the brightness or colour pages.
            InitializeDisplaySettings();

            // check if SmartCover query is passed, and if so, scroll to smart cover settings due to dynamic initialization above
            if (NavigationContext.QueryString.ContainsKey("SmartCover") && NavigationContext.QueryString["SmartCover"].ToLower().Equals("true"))
            {
                // Measuring first makes ScrollableHeight reflect the panels that
                // InitializeDisplaySettings has just shown. Scrolling to that height brings the
                // smart cover panel at the bottom into view. The query value is compared in lower
                // case, so "True" also matches.
                ContentScrollViewer.Measure(ContentScrollViewer.RenderSize);
                ContentScrollViewer.ScrollToVerticalOffset(ContentScrollViewer.ScrollableHeight); 
            }
        }

        protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            Logging.LogInfo("MainPage.OnNavigatingFrom(). Reporting NAC events.");
            // Both toggle controls add their change entries to this list using the "{0}_{1}"
            // format. Each entry is then logged as one user activity under the screen name that
            // OnNavigatedTo set.
            var nacSetting = new List<string>();

            // Nokia analytics telemetry. Record what the user has done.
            SunlightReadability.ReportChanges("{0}_{1}", nacSetting);
            BatterySaverBrightness.ReportChanges("{0}_{1}", nacSetting);
            foreach (var s in nacSetting)
            {
                App.Analytics.Logging.LogUserActivity(App.currentScreen, s);
            }

            base.OnNavigatingFrom(e);
        }

        private void InitializeDisplaySettings()
        {
            // Each feature control is initialised only when the client supports it; otherwise it
            // is collapsed and never initialised.
            if (App.DisplaySettingsClient.IsFeatureSupported(DisplaySettingsFeature.DisplaySettingSunlightReadability))
            {
                Logging.LogInfo("MainPage().InitializeDisplaySettings(): initializing sunlight readability control.");
                SunlightReadability.Initialize();
            }
            else
            {
                SunlightReadability.Visibility = Visibility.Collapsed;
                Logging.LogInfo("MainPage.InitializeDisplaySettings(). Sunlight readability setting disabled, hiding control.");
            }

            if (App.DisplaySettingsClient.IsFeatureSupported(DisplaySettingsFeature.DisplayBatterySaverBrightness))
            {
                Logging.LogInfo("MainPage.InitializeDisplaySettings(). Battery saver brightness configured on.");
                Logging.LogInfo("MainPage.InitializeDisplaySettings(): initializing battery saver brightness control.");
                BatterySaverBrightness.Initialize();
            }
            else
            {
                BatterySaverBrightness.Visibility = Visibility.Collapsed;
                Logging.LogInfo("MainPage.InitializeDisplaySettings(). Battery saver brightness setting disabled, hiding control.");
            }

            // color profile access needs a supported profile or api version 1.5 or newer
            if ((App.DisplaySettingsClient.IsFeatureSupported(DisplaySettingsFeature.DisplayIsVibrantProfileSupported)
                || App.DisplaySettingsClient.IsFeatureSupported(DisplaySettingsFeature.DisplayIsCalibratedProfileSupported))
                || Utils.ApiVersion.CompareTo(new Version(1, 5)) >= 0)
            {
                // The panel is shown when either profile is supported, or when the API version is
                // 1.5 or newer regardless of profile support.
                Logging.LogInfo("MainPage.InitializeDisplaySettings(). Color profile configured on.");
                ColorProfilePanel.Visibility = Visibility.Visible;
            }
            else
            {
                Logging.LogInfo("MainPage.InitializeDisplaySettings(). Color profile configured off, hiding access to color profile settings.");
                ColorProfilePanel.Visibility = Visibility.Collapsed;
            }

            // Brightness.
            if (Utils.IsOSBlueOrNewer && App.DisplaySettingsClient.IsFeatureSupported(DisplaySettingsFeature.DisplayBrightness))
            {
                Logging.LogInfo("MainPage.InitializeDisplaySettings(). Brightness configured on.");
                BrightnessPanel.Visibility = Visibility.Visible;

                // When brightness is available, the primary tile's title is replaced with a
                // resource string reference.
                var primaryTile = ShellTile.ActiveTiles.First();
                if (primaryTile != null)
                {
                    var tileData = new StandardTileData
                    {
                        Title = "@AppResLib.dll,-300"
                    };
                    primaryTile.Update(tileData);
                }
            }
            else
            {
                Logging.LogInfo("MainPage.InitializeDisplaySettings(). Brightness configured off, hiding access to brightness settings.");
                BrightnessPanel.Visibility = Visibility.Collapsed;
            }

            // smart cover
            var smartCoverUptime = App.DisplaySettingsClient.GetFeatureLongValue(DisplaySettingsFeature.DisplaySmartCoverLastShuttingDownTime);

            if (smartCoverUptime < 1)
            {
                Logging.LogInfo("MainPage.InitializeDisplaySettings(). SmartCover configured off, hiding access to smart cover settings.");
                SmartCoverPanel.Visibility = Visibility.Collapsed;
            }

            else
            {
                Logging.LogInfo("MainPage.InitializeDisplaySettings(). SmartCover configured on.");
                SmartCoverPanel.Visibility = Visibility.Visible;

                SmartCoverSwitch.Header = new TextBlock { Text = RESX.AppResources.NwwpDisplaytouchsettingsCoverShowPreviousText, TextWrapping = TextWrapping.Wrap };
                // For example, a value of 1 gives 1970-01-01 00:00:01 UTC, which is far older than
                // three days, so the switch is dimmed.
                DateTime time = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(smartCoverUptime);
                // A shutting-down time more than three days before now only disables the switch.
                // The panel stays visible and the checked state below is still applied.
                if ((DateTime.UtcNow - TimeSpan.FromDays(3)) > time)
                {
                    Logging.LogInfo("MainPage.InitializeDisplaySettings(). SmartCover dimmed.");
                    SmartCoverSwitch.IsEnabled = false;
                }
                // The handler is called directly so that the label and the stored value are
                // applied even when IsChecked already had this value and no event would fire. The
                // handlers ignore their event arguments, so passing null is accepted.
                if (App.DisplaySettingsClient.GetFeatureValue(DisplaySettingsFeature.DisplaySmartCover) == 1)
                {
                    SmartCoverSwitch.IsChecked = true;
                    SmartCoverSwitch_Checked(SmartCoverSwitch, null);
                }
                else
                {
                    SmartCoverSwitch.IsChecked = false;
                    SmartCoverSwitch_Unchecked(SmartCoverSwitch, null);
                }
            }
        }

        private void AdjustButton_Click(object sender, RoutedEventArgs e)
        {
            Logging.LogInfo("MainPage.AdjustButton_Click(). Navigating to color profile page.");
            // This opens the colour profile page; returning from it calls OnNavigatedTo again.
            NavigationService.Navigate(new Uri("/ColorProfilePage.xaml", UriKind.RelativeOrAbsolute));
        }

        private void BrightnessButton_Click(object sender, RoutedEventArgs e)
        {
            Logging.LogInfo("MainPage.BrightnessButton_Click(). Navigating to brightness setting page.");
            NavigationService.Navigate(new Uri("/BrightnessPage.xaml", UriKind.Relative));
        }

        /// <summary>
        /// This handler writes 1 to the smart cover feature and sets the "on" label. A sender that
        /// is not a ToggleSwitch causes no change.
        /// </summary>
        private void SmartCoverSwitch_Checked(object sender, RoutedEventArgs e)
        {
            ToggleSwitch toggle = sender as ToggleSwitch;
            if (toggle != null)
            {
                App.DisplaySettingsClient.SetFeatureValue(DisplaySettingsFeature.DisplaySmartCover, 1);

                toggle.Content = RESX.AppResources.NwwpDisplaytouchsettingsCoverOnText;
            }
        }

        /// <summary>
        /// This handler mirrors the checked handler, writing 0 and setting the "off" label.
        /// </summary>
        private void SmartCoverSwitch_Unchecked(object sender, RoutedEventArgs e)
        {
            ToggleSwitch toggle = sender as ToggleSwitch;
            if (toggle != null)
            {
                App.DisplaySettingsClient.SetFeatureValue(DisplaySettingsFeature.DisplaySmartCover, 0);

                toggle.Content = RESX.AppResources.NwwpDisplaytouchsettingsCoverOffText;
            }
        }
    }
}
