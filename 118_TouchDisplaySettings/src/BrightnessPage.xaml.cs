/*
 * Drives a phone settings page where the user tunes display brightness, either as three manual
 * levels (high, medium, low) or as one automatic slider whose meaning depends on the ambient light
 * reading taken when that slider is initialized. A 100 ms polling timer compares the slider
 * positions, the OS brightness mode, the OS's selected manual level and the state of a shared
 * one-shot timer with the last snapshot. On any change, RefreshBrightness converts slider
 * positions into feature values and writes them through App.DisplaySettingsClient. Touching a
 * manual slider makes the OS's selected level preview that slider's value; releasing it starts the
 * one-second one-shot timer, and when that ends the next poll writes every level back to its own
 * slider value. Arriving at the page records the starting manual values and starts polling;
 * leaving stops the timers and logs what changed, while a menu item restores stored defaults and a
 * swipeable ring of four images decorates the page.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.Windows.Threading;
using DisplaySettingsLibrary;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using TouchDisplaySettings.Model;
using TouchDisplaySettings.RESX;

namespace TouchDisplaySettings
{
    public partial class BrightnessPage : PhoneApplicationPage
    {
        /// <summary>
        /// Values of slideDir: either no animation is running, or the value says which storyboard
        /// is running. ImageFlip starts a new slide only while slideDir is NO_SLIDE, and
        /// ImageSlideDone resets it.
        /// </summary>
        private static readonly int NO_SLIDE = 0;
        private static readonly int SLIDE_LEFT = 1;
        private static readonly int SLIDE_RIGHT = 2;
        /// <summary>
        /// Number of images in the swipe ring; ImageSlideDone wraps inum modulo this, and imageFile
        /// numbers the files from 1 to slideAmount.
        /// </summary>
        private const int slideAmount = 4;

        /// <summary>
        /// Direction of the slide in progress, read by ImageSlideDone to move inum and to stop the
        /// matching storyboard.
        /// </summary>
        private int slideDir = NO_SLIDE;
        /// <summary>
        /// Zero-based index of the centre image in the ring; it starts at 0, so the first centre
        /// file is number 1.
        /// </summary>
        private int inum;

        /// <summary>
        /// Polls the display settings every 100 ms while the page is shown; it is created in the
        /// constructor, started in OnNavigatedTo and stopped in OnNavigatingFrom.
        /// </summary>
        private DispatcherTimer RegistryTimer = null;

        /// <summary>
        /// Static, so the timer and its enabled state are shared by every instance of this page.
        /// The page adds its Tick handler in OnNavigatedTo and removes it in OnNavigatingFrom.
        /// </summary>
        public static DispatcherTimer ForcedTimer = new DispatcherTimer();

        /// <summary>
        /// RefreshBrightness enables this item only when some slider or automatic profile differs
        /// from its stored default.
        /// </summary>
        private ApplicationBarMenuItem ResetAppBarMenuItem;

        /// <summary>
        /// Manual level values read on arrival. OnNavigatingFrom compares them with the values on
        /// leaving to decide which changes to log. A level whose feature is unsupported stays null
        /// and is never logged.
        /// </summary>
        private int? InitialManualBrightnessHigh = null, InitialManualBrightnessMedium = null, InitialManualBrightnessLow = null;

        /// <summary>
        /// Slider the user is touching. The mouse-enter and tap handlers set it, and mouse leave
        /// clears it to NONE. RefreshBrightness uses it to choose which slider value the OS's
        /// selected manual level receives, and SetManualSliderColors uses it to pick the
        /// highlighted slider.
        /// </summary>
        private SliderType ActiveSlider = SliderType.NONE;

        /// <summary>
        /// Light condition chosen by InitializeAutomaticSliders. It selects which automatic profile
        /// feature RefreshBrightness writes and which default Reset_Click restores, and it is set
        /// back to UNKNOWN whenever the OS is in manual mode.
        /// </summary>
        private BrightnessCondition CurrentBrightness = BrightnessCondition.UNKNOWN;

        /// <summary>
        /// Set after the automatic slider is re-initialized, so the next poll calls
        /// RefreshBrightness even if no snapshot value moved; that poll clears it again.
        /// </summary>
        private bool ForceBrightnessRefresh;

        // true if the Automatic slider refresh is need, e.g. switched back to the Automatic slider mode
        // This is used to reinitialize the slider range and value when OS switches back and forth between Manual and Automatic modes while in BrightnessPage
        private bool AutomaticBrightnessSliderRefreshNeeded = true;

        /// <summary>
        /// Snapshot taken by the last poll that called RefreshBrightness. All values start null, so
        /// the first poll always counts as a change.
        /// </summary>
        private double? ManualHighSliderPreviousValue = null, ManualMediumSliderPreviousValue = null, ManualLowSliderPreviousValue = null, AutomaticSliderPreviousValue = null;
        private int? OSAutomaticModePreviousValue = null, OSManualSettingLevelPreviousValue = null;
        private bool? ForcedTimerEnabledPreviousValue = null;

        /// <summary>
        /// Slider positions of the stored manual defaults. The GetDefault...SliderValue methods
        /// fill them on first use, and they are kept for the page's lifetime.
        /// </summary>
        private double? DefaultHighBrightnessSliderValue = null;
        private double? DefaultMediumBrightnessSliderValue = null;
        private double? DefaultLowBrightnessSliderValue = null;

        /// <summary>
        /// Cached defaults for the three automatic light conditions, filled lazily in the same way
        /// and used only by Reset_Click.
        /// </summary>
        private double? DefaultDarkConditionSliderValue = null;
        private double? DefaultBrightConditionSliderValue = null;
        private double? DefaultNormalConditionSliderValue = null;

        /// <summary>
        /// Raw ambient sensor reading taken in InitializeAutomaticSliders. It picks the light
        /// condition and is shown in the debug panel, and it holds -1 until the first
        /// initialization.
        /// </summary>
        private int InitialLuxValue = -1;

        // Constructor
        public BrightnessPage()
        {
            this.InitializeComponent();
            // Runs before any default is read back through
            // IsolatedStorage.GetDefaultBrightnessValue, which the reset check in
            // RefreshBrightness and the Reset_Click handler both depend on.
            IsolatedStorage.StoreDefaultBrightnessValues();

            //Add ApplicationBar Rest button
            this.ApplicationBar = new ApplicationBar();
            // The app bar carries only the reset menu item, so it is shown minimized with its menu
            // enabled.
            this.ApplicationBar.Mode = ApplicationBarMode.Minimized;
            this.ApplicationBar.IsVisible = true;
            this.ApplicationBar.IsMenuEnabled = true;
            ResetAppBarMenuItem = new ApplicationBarMenuItem(AppResources.NwwpDisplaytouchsettingsMenuResetBrightnessValues);
            // Reset_Click restores the defaults; RefreshBrightness keeps this item's IsEnabled
            // state current on every write.
            ResetAppBarMenuItem.Click += Reset_Click;
            this.ApplicationBar.MenuItems.Add(ResetAppBarMenuItem);

            TiltEffect.TiltEffect.SetIsTiltEnabled(this, true);

            // Initialize to remove non-needed images
            ImageSlideDone(null, null);

            // Add flip event handler
            ImageView.ManipulationDelta += ImageFlip;

            // On full HD screens, ResizeFonts shrinks the title, mode hint and battery saver texts
            // to 80 percent.
            if (Extensions.IsFullHD)
            {
                ResizeFonts();
            }

            this.RefreshBatterySaverStatus();

            // Once battery saver state has been retreived, slider visibility has a valid value. Refresh once before defining timer.
            this.RefreshSliderVisibilityStatus();

            // Reads slider ranges and positions from the current feature values. In automatic
            // mode, the visibility refresh above has already initialized the automatic slider
            // once, and it is initialized again here.
            InitializeSliders();

            // Created here but started only in OnNavigatedTo; each tick runs RegistryTimer_Tick on
            // the UI thread.
            RegistryTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(100) };
            RegistryTimer.Tick += (s, args) => RegistryTimer_Tick();

            // ForcedTimer is static, so every page construction sets the shared interval.
            // ForcedTimer_Tick stops the timer on its first tick, which makes it a one-second
            // one-shot delay.
            ForcedTimer.Interval = TimeSpan.FromMilliseconds(1000);
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            Logging.LogInfo("BrightnessPage.OnNavigatedTo().");
            base.OnNavigatedTo(e);

            // The screen name serves as the analytics context in OnNavigatingFrom and Reset_Click.
            App.currentScreen = "BrightnessPage";

            // Makes the next visibility refresh re-initialize the automatic slider from a fresh
            // sensor reading if the OS is in automatic mode.
            AutomaticBrightnessSliderRefreshNeeded = true;

            // Values are captured only for supported features; an unsupported level keeps its
            // earlier value, which is null on a fresh page.
            if (App.DisplaySettingsClient.IsFeatureSupported(DisplaySettingsFeature.BrightnessManualHigh))
            {
                InitialManualBrightnessHigh = App.DisplaySettingsClient.GetFeatureValue(DisplaySettingsFeature.BrightnessManualHigh);
            }

            if (App.DisplaySettingsClient.IsFeatureSupported(DisplaySettingsFeature.BrightnessManualMedium))
            {
                InitialManualBrightnessMedium = App.DisplaySettingsClient.GetFeatureValue(DisplaySettingsFeature.BrightnessManualMedium);
            }

            if (App.DisplaySettingsClient.IsFeatureSupported(DisplaySettingsFeature.BrightnessManualLow))
            {
                InitialManualBrightnessLow = App.DisplaySettingsClient.GetFeatureValue(DisplaySettingsFeature.BrightnessManualLow);
            }

            // Removing the handler before adding it keeps a single subscription from this page on
            // the static timer, so repeated navigation to the page never stacks handlers.
            ForcedTimer.Tick -= ForcedTimer_Tick;
            ForcedTimer.Tick += ForcedTimer_Tick;

            // Polling starts only now, so the poll runs only between arrival and departure.
            RegistryTimer.Start();
        }

        protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            Logging.LogInfo("BrightnessPage.OnNavigatingFrom(). Reporting NAC events.");

            // If the one-shot timer is still running, the last slider release has left the OS's
            // selected level holding a previewed value. Stopping the timer first lets
            // RefreshBrightness write every level back to its own slider value before leaving.
            if (ForcedTimer.IsEnabled)
            {
                ForcedTimer.Stop();
                RefreshBrightness();
            }

            // Both timers stop and this page's handler leaves the shared timer, so no poll writes
            // after departure.
            RegistryTimer.Stop();
            ForcedTimer.Tick -= ForcedTimer_Tick;

            // Each entry has the form Name_Value; for example, a high level changed from 40 to 55
            // gives ManualBrightnessHighSlider_55, formatted with the invariant culture.
            List<string> brightnessChanges = new List<string>();

            if (App.DisplaySettingsClient.IsFeatureSupported(DisplaySettingsFeature.BrightnessManualHigh))
            {
                int value = App.DisplaySettingsClient.GetFeatureValue(DisplaySettingsFeature.BrightnessManualHigh);

                // A change is logged only when a starting value was captured and differs from the
                // current one.
                if (InitialManualBrightnessHigh != null && InitialManualBrightnessHigh != value)
                {
                    brightnessChanges.Add(string.Format("{0}_{1}", "ManualBrightnessHighSlider", value.ToString(CultureInfo.InvariantCulture)));
                }
            }

            if (App.DisplaySettingsClient.IsFeatureSupported(DisplaySettingsFeature.BrightnessManualMedium))
            {
                int value = App.DisplaySettingsClient.GetFeatureValue(DisplaySettingsFeature.BrightnessManualMedium);

                if (InitialManualBrightnessMedium != null && InitialManualBrightnessMedium != value)
                {
                    brightnessChanges.Add(string.Format("{0}_{1}", "ManualBrightnessMediumSlider", value.ToString(CultureInfo.InvariantCulture)));
                }
            }

            if (App.DisplaySettingsClient.IsFeatureSupported(DisplaySettingsFeature.BrightnessManualLow))
            {
                int value = App.DisplaySettingsClient.GetFeatureValue(DisplaySettingsFeature.BrightnessManualLow);

                if (InitialManualBrightnessLow != null && InitialManualBrightnessLow != value)
                {
                    brightnessChanges.Add(string.Format("{0}_{1}", "ManualBrightnessLowSlider", value.ToString(CultureInfo.InvariantCulture)));
                }
            }

            // The selected manual level is always logged when it is 0, 1 or 2; any other value
            // adds no entry.
            int selectedSlider = App.DisplaySettingsClient.GetFeatureValue(DisplaySettingsFeature.SetBrightnessManualLevel);
            switch (selectedSlider)
            {
                case 0x02:
                    brightnessChanges.Add(string.Format("{0}_{1}", "ManualBrightnessSettingLevel", "High"));
                    break;

                case 0x01:
                    brightnessChanges.Add(string.Format("{0}_{1}", "ManualBrightnessSettingLevel", "Medium"));
                    break;

                case 0x00:
                    brightnessChanges.Add(string.Format("{0}_{1}", "ManualBrightnessSettingLevel", "Low"));
                    break;
            }

            // Each change is reported to analytics as a separate user activity under the current
            // screen name.
            foreach (string change in brightnessChanges)
            {
                App.Analytics.Logging.LogUserActivity(App.currentScreen, change);
            }
            
            base.OnNavigatingFrom(e);
        }

        /// <summary>
        /// Resize some fonts a bit smaller
        /// </summary>
        private void ResizeFonts()
        {
            // Each size is scaled from its current value, so each call shrinks the fonts further;
            // the constructor calls this once.
            this.ApplicationTitle.FontSize *= 0.8;
            this.DefaultBrightness.FontSize *= 0.8;
            this.BatterySaverOn.FontSize *= 0.8;
        }

        /// <summary>
        /// Initializes the sliders and their positions
        /// </summary>
        private void InitializeSliders()
        {
            InitializeManualSliders();

            InitializeAutomaticSliders();
        }

        /// <summary>
        /// Initializes the manual sliders and their positions
        /// </summary>
        private void InitializeManualSliders()
        {
            double min, max;

            // Each manual slider gets its range from Utils before its value is set, because the
            // conversion below maps the stored feature value into that slider's minimum and
            // maximum.
            Utils.GetHighBrightnessRange(out min, out max);
            ManualHighSlider.SliderMinimum = min;
            ManualHighSlider.SliderMaximum = max;

            Utils.GetMediumBrightnessRange(out min, out max);
            ManualMediumSlider.SliderMinimum = min;
            ManualMediumSlider.SliderMaximum = max;

            Utils.GetLowBrightnessRange(out min, out max);
            ManualLowSlider.SliderMinimum = min;
            ManualLowSlider.SliderMaximum = max;

            // Utils.GetBrightnessSliderValue turns feature values into slider positions, using the
            // slider's range and the factor 1.8. RefreshBrightness converts in the other direction
            // with Utils.GetBrightnessRegistryValue and the same factor.
            ManualHighSlider.SliderValue = Utils.GetBrightnessSliderValue(App.DisplaySettingsClient.GetFeatureValue(DisplaySettingsFeature.BrightnessManualHigh),
                                                                          ManualHighSlider.SliderMinimum, ManualHighSlider.SliderMaximum, 1.8);

            ManualMediumSlider.SliderValue = Utils.GetBrightnessSliderValue(App.DisplaySettingsClient.GetFeatureValue(DisplaySettingsFeature.BrightnessManualMedium),
                                             ManualMediumSlider.SliderMinimum, ManualMediumSlider.SliderMaximum, 1.8);

            ManualLowSlider.SliderValue = Utils.GetBrightnessSliderValue(App.DisplaySettingsClient.GetFeatureValue(DisplaySettingsFeature.BrightnessManualLow),
                                          ManualLowSlider.SliderMinimum, ManualLowSlider.SliderMaximum, 1.8);
        }

        /// <summary>
        /// Initializes the Automatic sliders and their positions
        /// </summary>
        private void InitializeAutomaticSliders()
        {
            // The condition is fixed from this one reading until the next initialization. Later
            // changes in ambient light do not move the slider to another profile while the page
            // stays in automatic mode.
            InitialLuxValue = App.DisplaySettingsClient.GetFeatureValue(DisplaySettingsFeature.ALSSensorRawData);

            // Readings under 10 select Dark unless the dark profile reads 255, in which case the
            // reading falls through to the Bright or Normal test. For example, a reading of 5 with
            // dark profile 40 gives Dark, and 5 with 255 gives Normal.
            if (InitialLuxValue < 10 && App.DisplaySettingsClient.GetFeatureValue(DisplaySettingsFeature.BrightnessProfileDark) != 255)
            {
                CurrentBrightness = BrightnessCondition.Dark;

                // The dark profile is used as the slider position without conversion. This matches
                // RefreshBrightness, which writes the rounded slider value straight back, and
                // GetDefaultDarkConditionSliderValue, which returns the raw stored default.
                AutomaticSlider.SliderValue = App.DisplaySettingsClient.GetFeatureValue(DisplaySettingsFeature.BrightnessProfileDark);

                // With HasPurpleTint, the range comes from Utils.GetAuroraAutoBrightnessDarkRange
                // and a stored value below its minimum is raised to that minimum; otherwise the
                // range is 0 to 100.
                if (Utils.HasPurpleTint)
                {
                    int min, max;
                    Utils.GetAuroraAutoBrightnessDarkRange(out min, out max);
                    AutomaticSlider.SliderMinimum = min;
                    AutomaticSlider.SliderMaximum = max;

                    if (AutomaticSlider.SliderValue < min)
                    {
                        AutomaticSlider.SliderValue = min;
                    }
                }
                else
                {
                    AutomaticSlider.SliderMinimum = 0;
                    AutomaticSlider.SliderMaximum = 100;
                }
            }
            else if (InitialLuxValue > 15000)
            {
                // Readings above 15000 select Bright, whose stored value is converted into a fixed
                // slider range of 0 to 100.
                CurrentBrightness = BrightnessCondition.Bright;
                AutomaticSlider.SliderMinimum = 0;
                AutomaticSlider.SliderMaximum = 100;
                AutomaticSlider.SliderValue = Utils.GetBrightnessSliderValue(App.DisplaySettingsClient.GetFeatureValue(DisplaySettingsFeature.BrightnessProfileBright),
                                              AutomaticSlider.SliderMinimum, AutomaticSlider.SliderMaximum, 1.8);
            }
            else
            {
                CurrentBrightness = BrightnessCondition.Normal;
                // For Normal, the slider maximum is the BrightnessConstantScaler feature value,
                // and the minimum is Utils.GetAutoBrightnessScalerMin converted over the range 1.0
                // to that maximum. Readings from 10 to 15000 land here, as do readings under 10
                // when the dark profile is 255.
                AutomaticSlider.SliderMaximum = App.DisplaySettingsClient.GetFeatureValue(DisplaySettingsFeature.BrightnessConstantScaler);
                AutomaticSlider.SliderMinimum = Utils.GetBrightnessSliderValue(Utils.GetAutoBrightnessScalerMin(), 1.0, AutomaticSlider.SliderMaximum, 1.8);
                AutomaticSlider.SliderValue = Utils.GetBrightnessSliderValue(App.DisplaySettingsClient.GetFeatureValue(DisplaySettingsFeature.BrightnessProfileNormal),
                                              AutomaticSlider.SliderMinimum, AutomaticSlider.SliderMaximum, 1.8);
            }


            // Forces the next poll to call RefreshBrightness, so the new condition and slider
            // range are applied even if the slider position equals the last snapshot.
            ForceBrightnessRefresh = true;
        }

        /// <summary>
        /// Called when our timer runs.  This is called each 100ms
        /// </summary>
        private void RegistryTimer_Tick()
        {
            // Refresh whether the battery saver settings have changed
            this.RefreshBatterySaverStatus();

            // Refresh the sliders if they have changed
            double highSlider = this.ManualHighSlider.SliderValue;
            double mediumSlider = this.ManualMediumSlider.SliderValue;
            double lowSlider = this.ManualLowSlider.SliderValue;

            double autoSlider = AutomaticSlider.SliderValue;
            
            // The OS mode and selected level are polled too, so a change made outside this page,
            // such as switching between manual and automatic, also triggers a write and a panel
            // update.
            int OSManualSettingLevelValue = App.DisplaySettingsClient.GetFeatureValue(DisplaySettingsFeature.SetBrightnessManualLevel);
            int OSAutomaticModeValue = App.DisplaySettingsClient.GetFeatureValue(DisplaySettingsFeature.BrightnessProfileMode);
            // The shared timer's state is part of the snapshot. When the one-shot delay ends and
            // ForcedTimer_Tick stops the timer, this value flips and the next poll writes all
            // manual levels back to their own sliders.
            bool ForcedTimerEnabledValue = ForcedTimer.IsEnabled;

            // Nothing is written only when no refresh was forced and every value equals a non-null
            // snapshot. Any change, or the null snapshot on the first poll, takes the else branch.
            if (!ForceBrightnessRefresh && ((ManualHighSliderPreviousValue != null && ManualHighSliderPreviousValue == highSlider) &&
                                            (ManualMediumSliderPreviousValue != null && ManualMediumSliderPreviousValue == mediumSlider) &&
                                            (ManualLowSliderPreviousValue != null && ManualLowSliderPreviousValue == lowSlider) &&
                                            (AutomaticSliderPreviousValue != null && AutomaticSliderPreviousValue == autoSlider) &&
                                            (OSAutomaticModePreviousValue != null && OSAutomaticModePreviousValue == OSAutomaticModeValue) &&
                                            (OSManualSettingLevelPreviousValue != null && OSManualSettingLevelPreviousValue == OSManualSettingLevelValue) &&
                                            (ForcedTimerEnabledPreviousValue != null && ForcedTimerEnabledPreviousValue == ForcedTimerEnabledValue)))
            {
            }
            else
            {
                // The new snapshot is stored and the forced flag cleared before writing, so the
                // next poll writes nothing unless some value moves again.
                ManualHighSliderPreviousValue = highSlider;
                ManualMediumSliderPreviousValue = mediumSlider;
                ManualLowSliderPreviousValue = lowSlider;
                AutomaticSliderPreviousValue = autoSlider;
                OSAutomaticModePreviousValue = OSAutomaticModeValue;
                OSManualSettingLevelPreviousValue = OSManualSettingLevelValue;
                ForcedTimerEnabledPreviousValue = ForcedTimerEnabledValue;

                ForceBrightnessRefresh = false;

                this.RefreshBrightness();
            }

            // refresh visibility status: needed since visibility status may have changed due to battery saver state changes.
            this.RefreshSliderVisibilityStatus();
        }

        /// <summary>
        /// Refreshes the current status of battery saver
        /// </summary>
        private void RefreshBatterySaverStatus()
        {
            // show battery saver reminder if battery saver state is on and virtual sensor mode is OSM
            BatterySaverOn.Visibility = App.DisplaySettingsClient.IsFeatureSupported(DisplaySettingsFeature.PowerSaveModeExtendedState)
                && (App.DisplaySettingsClient.GetFeatureValue(DisplaySettingsFeature.PowerSaveModeExtendedState) == 1) &&
                   (App.DisplaySettingsClient.GetFeatureValue(DisplaySettingsFeature.ALSVirtualSensorMode) == 1)
                ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// This is called for every refresh when the registry values change.
        /// </summary>
        private void RefreshBrightness()
        {
            // Send new slider values to resource manager
            double high = ManualHighSlider.SliderValue;
            // All three positions are read up front because they feed both the writes and the
            // reset-needed check at the end.
            double medium = ManualMediumSlider.SliderValue;
            double low = ManualLowSlider.SliderValue;

            // A BrightnessProfileMode value of 1 is treated as automatic mode here and in
            // RefreshSliderVisibilityStatus; any other value takes the manual branch.
            if (App.DisplaySettingsClient.GetFeatureValue(DisplaySettingsFeature.BrightnessProfileMode) == 1)
            {
                double auto = AutomaticSlider.SliderValue;

                // Only the profile for the condition chosen at initialization is written; with
                // UNKNOWN, nothing is written in this branch.
                switch (CurrentBrightness)
                {
                    case BrightnessCondition.Dark:
                        // The dark profile takes the slider position directly, rounded to the
                        // nearest integer; for example, 42.6 is written as 43.
                        App.DisplaySettingsClient.SetFeatureValue(DisplaySettingsFeature.BrightnessProfileDark, (int)Math.Round(auto));
                        break;
                    case BrightnessCondition.Bright:
                        // Bright and Normal are converted back with
                        // Utils.GetBrightnessRegistryValue, using the slider maximum and the
                        // factor 1.8, which reverses the conversion in InitializeAutomaticSliders.
                        App.DisplaySettingsClient.SetFeatureValue(DisplaySettingsFeature.BrightnessProfileBright, Utils.GetBrightnessRegistryValue(auto, AutomaticSlider.SliderMaximum, 1.8));
                        break;
                    case BrightnessCondition.Normal:
                        App.DisplaySettingsClient.SetFeatureValue(DisplaySettingsFeature.BrightnessProfileNormal, Utils.GetBrightnessRegistryValue(auto, AutomaticSlider.SliderMaximum, 1.8));

                        // With HasPurpleTint, each write of the normal profile also raises the
                        // dark profile by the delta from Utils.GetAuroraAutoBrightnessDelta while
                        // the dark profile is below 70. For example, dark 65 with delta 10 becomes
                        // 75, and later calls leave it alone. The delta is truncated to int, and a
                        // delta of zero or less changes nothing.
                        if (Utils.HasPurpleTint)
                        {
                            int deltaToAdd = (int)Utils.GetAuroraAutoBrightnessDelta();
                            int currentDarkValue = App.DisplaySettingsClient.GetFeatureValue(DisplaySettingsFeature.BrightnessProfileDark);

                            if (deltaToAdd > 0 && currentDarkValue < 70)
                            {
                                App.DisplaySettingsClient.SetFeatureValue(DisplaySettingsFeature.BrightnessProfileDark, currentDarkValue + deltaToAdd);
                            }
                        }
                        break;
                    default:
                        break;
                }

                // The debug panel shows the sensor reading from initialization, not a live one,
                // alongside the three stored profiles.
                if (App.ShowDebugUI)
                {
                    this.AutoBrightnessDebug.Visibility = Visibility.Visible;
                    this.LuxDebug.Text = "Lux: " + InitialLuxValue.ToString();
                    this.DarkDebug.Text = "Dark condition: " + App.DisplaySettingsClient.GetFeatureValue(DisplaySettingsFeature.BrightnessProfileDark).ToString();
                    this.BrightDebug.Text = "Bright condition: " + App.DisplaySettingsClient.GetFeatureValue(DisplaySettingsFeature.BrightnessProfileBright).ToString();
                    this.NormalLuxDebug.Text = "Normal condition (Global scaler): " + App.DisplaySettingsClient.GetFeatureValue(DisplaySettingsFeature.BrightnessProfileNormal).ToString();
                    this.ConditionDebug.Text = "Current condition: " + this.CurrentBrightness.ToString();
                    this.SliderDebug.Text = "Slider value: " + auto.ToString();
                }
            }
            else
            {
                // Every manual slider is converted even if only one is written, because the
                // branches below may store one slider's value under another level.
                int regValueHigh = Utils.GetBrightnessRegistryValue(high, ManualHighSlider.SliderMaximum, 1.8);
                int regValueMedium = Utils.GetBrightnessRegistryValue(medium, ManualMediumSlider.SliderMaximum, 1.8);
                int regValueLow = Utils.GetBrightnessRegistryValue(low, ManualLowSlider.SliderMaximum, 1.8);

                // Debug output covers only the low slider.
                if (App.ShowDebugUI)
                {
                    this.ManualBrightnessDebug.Visibility = Visibility.Visible;
                    this.SliderLimit.Text = "Low slider (min,max):" + ManualLowSlider.SliderMinimum.ToString() + ", " + ManualLowSlider.SliderMaximum.ToString();
                    this.SliderValue.Text = "Low slider value: " + low.ToString("F0") + ", reg value: " + regValueLow.ToString();
                }

                // The OS's selected level receives the value of the slider being touched, so the
                // screen shows that slider's brightness while dragging. For example, with High
                // selected and the Low slider touched, the High feature gets the Low value while
                // Medium and Low keep their own values. With no slider touched, all three levels
                // get their own values, but only once the one-shot timer has stopped.
                switch (App.DisplaySettingsClient.GetFeatureValue(DisplaySettingsFeature.SetBrightnessManualLevel))
                {
                    case 0x02: // 2 - High
                        if (this.ActiveSlider == SliderType.ManualBrightnessMedium)
                        {
                            App.DisplaySettingsClient.SetFeatureValue(DisplaySettingsFeature.BrightnessManualHigh, regValueMedium);
                            App.DisplaySettingsClient.SetFeatureValue(DisplaySettingsFeature.BrightnessManualMedium, regValueMedium);
                            App.DisplaySettingsClient.SetFeatureValue(DisplaySettingsFeature.BrightnessManualLow, regValueLow);
                        }
                        else if (this.ActiveSlider == SliderType.ManualBrightnessLow)
                        {
                            App.DisplaySettingsClient.SetFeatureValue(DisplaySettingsFeature.BrightnessManualHigh, regValueLow);
                            App.DisplaySettingsClient.SetFeatureValue(DisplaySettingsFeature.BrightnessManualMedium, regValueMedium);
                            App.DisplaySettingsClient.SetFeatureValue(DisplaySettingsFeature.BrightnessManualLow, regValueLow);
                        }
                        else
                        {
                            // While the one-shot timer runs after a release, nothing is written,
                            // so the previewed value stays on screen until the delay ends.
                            if (!ForcedTimer.IsEnabled)
                            {
                                App.DisplaySettingsClient.SetFeatureValue(DisplaySettingsFeature.BrightnessManualHigh, regValueHigh);
                                App.DisplaySettingsClient.SetFeatureValue(DisplaySettingsFeature.BrightnessManualMedium, regValueMedium);
                                App.DisplaySettingsClient.SetFeatureValue(DisplaySettingsFeature.BrightnessManualLow, regValueLow);
                            }
                        }
                        break;
                    // Medium and Low selections follow the same pattern: the selected level takes
                    // the touched slider's value, and the other two take their own.
                    case 0x01: // 1 - Medium
                        if (this.ActiveSlider == SliderType.ManualBrightnessHigh)
                        {
                            App.DisplaySettingsClient.SetFeatureValue(DisplaySettingsFeature.BrightnessManualHigh, regValueHigh);
                            App.DisplaySettingsClient.SetFeatureValue(DisplaySettingsFeature.BrightnessManualMedium, regValueHigh);
                            App.DisplaySettingsClient.SetFeatureValue(DisplaySettingsFeature.BrightnessManualLow, regValueLow);
                        }
                        else if (this.ActiveSlider == SliderType.ManualBrightnessLow)
                        {
                            App.DisplaySettingsClient.SetFeatureValue(DisplaySettingsFeature.BrightnessManualHigh, regValueHigh);
                            App.DisplaySettingsClient.SetFeatureValue(DisplaySettingsFeature.BrightnessManualMedium, regValueLow);
                            App.DisplaySettingsClient.SetFeatureValue(DisplaySettingsFeature.BrightnessManualLow, regValueLow);
                        }
                        else
                        {
                            if (!ForcedTimer.IsEnabled)
                            {
                                App.DisplaySettingsClient.SetFeatureValue(DisplaySettingsFeature.BrightnessManualHigh, regValueHigh);
                                App.DisplaySettingsClient.SetFeatureValue(DisplaySettingsFeature.BrightnessManualMedium, regValueMedium);
                                App.DisplaySettingsClient.SetFeatureValue(DisplaySettingsFeature.BrightnessManualLow, regValueLow);
                            }
                        }
                        break;
                    case 0x00: // 0 - Low
                        if (this.ActiveSlider == SliderType.ManualBrightnessHigh)
                        {
                            App.DisplaySettingsClient.SetFeatureValue(DisplaySettingsFeature.BrightnessManualHigh, regValueHigh);
                            App.DisplaySettingsClient.SetFeatureValue(DisplaySettingsFeature.BrightnessManualMedium, regValueMedium);
                            App.DisplaySettingsClient.SetFeatureValue(DisplaySettingsFeature.BrightnessManualLow, regValueHigh);
                        }
                        else if (this.ActiveSlider == SliderType.ManualBrightnessMedium)
                        {
                            App.DisplaySettingsClient.SetFeatureValue(DisplaySettingsFeature.BrightnessManualHigh, regValueHigh);
                            App.DisplaySettingsClient.SetFeatureValue(DisplaySettingsFeature.BrightnessManualMedium, regValueMedium);
                            App.DisplaySettingsClient.SetFeatureValue(DisplaySettingsFeature.BrightnessManualLow, regValueMedium);
                        }
                        else
                        {
                            if (!ForcedTimer.IsEnabled)
                            {
                                App.DisplaySettingsClient.SetFeatureValue(DisplaySettingsFeature.BrightnessManualHigh, regValueHigh);
                                App.DisplaySettingsClient.SetFeatureValue(DisplaySettingsFeature.BrightnessManualMedium, regValueMedium);
                                App.DisplaySettingsClient.SetFeatureValue(DisplaySettingsFeature.BrightnessManualLow, regValueLow);
                            }
                        }
                        break;
                    default:
                        // Don't know what the current level should be, so just update all
                        App.DisplaySettingsClient.SetFeatureValue(DisplaySettingsFeature.BrightnessManualHigh, regValueHigh);
                        App.DisplaySettingsClient.SetFeatureValue(DisplaySettingsFeature.BrightnessManualMedium, regValueMedium);
                        App.DisplaySettingsClient.SetFeatureValue(DisplaySettingsFeature.BrightnessManualLow, regValueLow);
                        break;
                }
            }

            // The reset item is enabled when any manual slider position differs from its default
            // position.
            bool brightnessResetNeeded = false;

            // Positions are compared as exact doubles against the cached defaults, so any position
            // other than the converted default counts as a change.
            if (this.GetDefaultHighBrightnessSliderValue() != high)
            {
                brightnessResetNeeded = true;
            }

            if (this.GetDefaultMediumBrightnessSliderValue() != medium)
            {
                brightnessResetNeeded = true;
            }

            if (this.GetDefaultLowBrightnessSliderValue() != low)
            {
                brightnessResetNeeded = true;
            }

            // The automatic profiles count only when the sensor feature reads above -1; they are
            // then compared with their stored defaults as raw feature values.
            if (App.DisplaySettingsClient.GetFeatureValue(DisplaySettingsFeature.ALSSensorRawData) > -1)
            {
                if (IsolatedStorage.GetDefaultBrightnessValue(DisplaySettingsFeature.BrightnessProfileDark) != App.DisplaySettingsClient.GetFeatureValue(DisplaySettingsFeature.BrightnessProfileDark))
                {
                    brightnessResetNeeded = true;
                }

                if (IsolatedStorage.GetDefaultBrightnessValue(DisplaySettingsFeature.BrightnessProfileBright) != App.DisplaySettingsClient.GetFeatureValue(DisplaySettingsFeature.BrightnessProfileBright))
                {
                    brightnessResetNeeded = true;
                }

                if (IsolatedStorage.GetDefaultBrightnessValue(DisplaySettingsFeature.BrightnessProfileNormal) != App.DisplaySettingsClient.GetFeatureValue(DisplaySettingsFeature.BrightnessProfileNormal))
                {
                    brightnessResetNeeded = true;
                }
            }

            ResetAppBarMenuItem.IsEnabled = brightnessResetNeeded;
        }

        /// <summary>
        /// Refreshes the visibility status of the sliders.
        /// We can not use EventTrigger visibility change instead since its functionality seems to cause
        /// RegistryTimer_Tick issues.
        /// </summary>
        private void RefreshSliderVisibilityStatus()
        {
            // In automatic mode, the panel switch and slider re-initialization happen once per
            // entry into that mode. The flag then stays false until the OS leaves automatic mode
            // or the page is navigated to again.
            if (App.DisplaySettingsClient.GetFeatureValue(DisplaySettingsFeature.BrightnessProfileMode) == 1)
            {
                if (AutomaticBrightnessSliderRefreshNeeded)
                {
                    this.DefaultBrightness.Text = AppResources.NwwpDisplaytouchsettingsChangeToManualText;
                    this.AutomaticPanel.Visibility = Visibility.Visible;
                    this.ManualPanel.Visibility = Visibility.Collapsed;

                    // Re-initialization takes a fresh sensor reading, may pick a new condition,
                    // and sets ForceBrightnessRefresh.
                    InitializeAutomaticSliders();

                    AutomaticBrightnessSliderRefreshNeeded = false;
                }
            }
            else
            {
                // In manual mode this runs on every poll. The flag is re-armed so a later switch
                // to automatic re-initializes the slider, and the condition is cleared so
                // Reset_Click restores all three automatic profiles.
                AutomaticBrightnessSliderRefreshNeeded = true;
                this.CurrentBrightness = BrightnessCondition.UNKNOWN;

                SetManualSliderTexts();
                SetManualSliderColors();

                this.AutomaticPanel.Visibility = Visibility.Collapsed;
                this.ManualPanel.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Sets the slider texts depending on the active Manual brigness slider
        /// </summary>
        private void SetManualSliderTexts()
        {
            // The selected level's header gets the currently-selected text appended.
            switch (App.DisplaySettingsClient.GetFeatureValue(DisplaySettingsFeature.SetBrightnessManualLevel))
            {
                case 0x02: // 2 - High
                    this.ManualHighSlider.HeaderText = AppResources.NwwpDisplaySliderAdjustHighLevelText + " " + AppResources.NwwpDisplaytouchsettingsSliderCurrentlySelectedText;
                    this.ManualMediumSlider.HeaderText = AppResources.NwwpDisplaytouchSliderAdjustMediumLevelText;
                    this.ManualLowSlider.HeaderText = AppResources.NwwpDisplaytouchSliderAdjustLowLevelText;
                    break;
                case 0x01: // 1 - Medium
                    this.ManualHighSlider.HeaderText = AppResources.NwwpDisplaySliderAdjustHighLevelText;
                    this.ManualMediumSlider.HeaderText = AppResources.NwwpDisplaytouchSliderAdjustMediumLevelText + " " + AppResources.NwwpDisplaytouchsettingsSliderCurrentlySelectedText;
                    this.ManualLowSlider.HeaderText = AppResources.NwwpDisplaytouchSliderAdjustLowLevelText;
                    break;
                case 0x00: // 0 - Low
                    this.ManualHighSlider.HeaderText = AppResources.NwwpDisplaySliderAdjustHighLevelText;
                    this.ManualMediumSlider.HeaderText = AppResources.NwwpDisplaytouchSliderAdjustMediumLevelText;
                    this.ManualLowSlider.HeaderText = AppResources.NwwpDisplaytouchSliderAdjustLowLevelText + " " + AppResources.NwwpDisplaytouchsettingsSliderCurrentlySelectedText;
                    break;
                default:
                    // should never be here. Hopefully happens only in x86
                    this.ManualHighSlider.SliderVisibility = Visibility.Collapsed;
                    this.ManualMediumSlider.SliderVisibility = Visibility.Collapsed;
                    this.ManualLowSlider.SliderVisibility = Visibility.Collapsed;

                    // An unknown level hides all three sliders and shows plain headers.
                    this.ManualHighSlider.HeaderText = AppResources.NwwpDisplaySliderAdjustHighLevelText;
                    this.ManualMediumSlider.HeaderText = AppResources.NwwpDisplaytouchSliderAdjustMediumLevelText;
                    this.ManualLowSlider.HeaderText = AppResources.NwwpDisplaytouchSliderAdjustLowLevelText;

                    break;
            }

            // The hint is set on every call, replacing the automatic-mode text set in
            // RefreshSliderVisibilityStatus.
            this.DefaultBrightness.Text = AppResources.NwwpDisplaytouchsettingsChangeToAutomaticText;
        }

        /// <summary>
        /// Sets the slider colors depending on the active manual brigness slider
        /// </summary>
        private void SetManualSliderColors()
        {
            // A touched slider is drawn in the phone accent colour and the other two in light
            // grey.
            if (this.ActiveSlider == SliderType.ManualBrightnessHigh)
            {
                this.ManualHighSlider.SliderBrush = new SolidColorBrush((Color)Application.Current.Resources["PhoneAccentColor"]);
                this.ManualMediumSlider.SliderBrush = new SolidColorBrush(Colors.LightGray);
                this.ManualLowSlider.SliderBrush = new SolidColorBrush(Colors.LightGray);
            }
            else if (this.ActiveSlider == SliderType.ManualBrightnessMedium)
            {
                this.ManualHighSlider.SliderBrush = new SolidColorBrush(Colors.LightGray);
                this.ManualMediumSlider.SliderBrush = new SolidColorBrush((Color)Application.Current.Resources["PhoneAccentColor"]);
                this.ManualLowSlider.SliderBrush = new SolidColorBrush(Colors.LightGray);
            }
            else if (this.ActiveSlider == SliderType.ManualBrightnessLow)
            {
                this.ManualHighSlider.SliderBrush = new SolidColorBrush(Colors.LightGray);
                this.ManualMediumSlider.SliderBrush = new SolidColorBrush(Colors.LightGray);
                this.ManualLowSlider.SliderBrush = new SolidColorBrush((Color)Application.Current.Resources["PhoneAccentColor"]);
            }
            else
            {
                // In case none of the sliders have currently focus, set the slider color depending on hardware state
                if (!ForcedTimer.IsEnabled)
                {
                    // With no slider touched and the one-shot timer stopped, the OS's selected
                    // level decides which slider is highlighted, and an unknown level greys all
                    // three. While the timer runs, the previous colours stay.
                    switch (App.DisplaySettingsClient.GetFeatureValue(DisplaySettingsFeature.SetBrightnessManualLevel))
                    {
                        case 0x02: // 2 - High
                            this.ManualHighSlider.SliderBrush = new SolidColorBrush((Color)Application.Current.Resources["PhoneAccentColor"]);
                            this.ManualMediumSlider.SliderBrush = new SolidColorBrush(Colors.LightGray);
                            this.ManualLowSlider.SliderBrush = new SolidColorBrush(Colors.LightGray);
                            break;
                        case 0x01: // 1 - Medium
                            this.ManualHighSlider.SliderBrush = new SolidColorBrush(Colors.LightGray);
                            this.ManualMediumSlider.SliderBrush = new SolidColorBrush((Color)Application.Current.Resources["PhoneAccentColor"]);
                            this.ManualLowSlider.SliderBrush = new SolidColorBrush(Colors.LightGray);
                            break;
                        case 0x00: // 0 - Low
                            this.ManualHighSlider.SliderBrush = new SolidColorBrush(Colors.LightGray);
                            this.ManualMediumSlider.SliderBrush = new SolidColorBrush(Colors.LightGray);
                            this.ManualLowSlider.SliderBrush = new SolidColorBrush((Color)Application.Current.Resources["PhoneAccentColor"]);
                            break;
                        default:
                            this.ManualHighSlider.SliderBrush = new SolidColorBrush(Colors.LightGray);
                            this.ManualMediumSlider.SliderBrush = new SolidColorBrush(Colors.LightGray);
                            this.ManualLowSlider.SliderBrush = new SolidColorBrush(Colors.LightGray);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Gets high slider default brightness value
        /// </summary>
        /// <returns>High slider default brightness value</returns>
        private double GetDefaultHighBrightnessSliderValue()
        {
            // The value is computed once from the stored default and the slider range at the first
            // call, then reused. The range is read at that moment, so InitializeManualSliders must
            // already have set it, as the constructor ensures.
            if (this.DefaultHighBrightnessSliderValue == null)
            {
                this.DefaultHighBrightnessSliderValue = Utils.GetBrightnessSliderValue(
                     IsolatedStorage.GetDefaultBrightnessValue(DisplaySettingsFeature.BrightnessManualHigh),
                     this.ManualHighSlider.SliderMinimum, this.ManualHighSlider.SliderMaximum, 1.8);
            }

            return this.DefaultHighBrightnessSliderValue.Value;
        }

        /// <summary>
        /// Gets medium slider default brightness value
        /// </summary>
        /// <returns>Medium slider default brightness value</returns>
        private double GetDefaultMediumBrightnessSliderValue()
        {
            if (this.DefaultMediumBrightnessSliderValue == null)
            {
                this.DefaultMediumBrightnessSliderValue = Utils.GetBrightnessSliderValue(
                    IsolatedStorage.GetDefaultBrightnessValue(DisplaySettingsFeature.BrightnessManualMedium),
                    this.ManualMediumSlider.SliderMinimum, this.ManualMediumSlider.SliderMaximum, 1.8);
            }

            return this.DefaultMediumBrightnessSliderValue.Value;
        }

        /// <summary>
        /// Gets low slider default brightness value
        /// </summary>
        /// <returns>Low slider default brightness value</returns>
        private double GetDefaultLowBrightnessSliderValue()
        {
            if (this.DefaultLowBrightnessSliderValue == null)
            {
                this.DefaultLowBrightnessSliderValue = Utils.GetBrightnessSliderValue(
                    IsolatedStorage.GetDefaultBrightnessValue(DisplaySettingsFeature.BrightnessManualLow),
                    this.ManualLowSlider.SliderMinimum, this.ManualLowSlider.SliderMaximum, 1.8);
            }

            return this.DefaultLowBrightnessSliderValue.Value;
        }

        /// <summary>
        /// Gets dark condition default slider value
        /// </summary>
        /// <returns></returns>
        private double GetDefaultDarkConditionSliderValue()
        {
            // The dark default is returned raw, like the dark slider position itself.
            if (this.DefaultDarkConditionSliderValue == null)
            {
                this.DefaultDarkConditionSliderValue = IsolatedStorage.GetDefaultBrightnessValue(DisplaySettingsFeature.BrightnessProfileDark);
            }

            return this.DefaultDarkConditionSliderValue.Value;
        }

        /// <summary>
        /// Gets bright condition default slider value
        /// </summary>
        /// <returns></returns>
        private double GetDefaultBrightConditionSliderValue()
        {
            if (this.DefaultBrightConditionSliderValue == null)
            {
                // The bright default is converted over the range from 0 to the feature's maximum
                // value reported by GetFeatureMaxValue.
                this.DefaultBrightConditionSliderValue = Utils.GetBrightnessSliderValue(
                    IsolatedStorage.GetDefaultBrightnessValue(DisplaySettingsFeature.BrightnessProfileBright),
                    0,
                    App.DisplaySettingsClient.GetFeatureMaxValue(DisplaySettingsFeature.BrightnessProfileBright), 1.8);
            }

            return this.DefaultBrightConditionSliderValue.Value;
        }

        /// <summary>
        /// Gets normal condition default slider value
        /// </summary>
        /// <returns></returns>
        private double GetDefaultNormalConditionSliderValue()
        {
            if (this.DefaultNormalConditionSliderValue == null)
            {
                // The normal default is converted over the range from BrightnessConstantScaleMin
                // to BrightnessConstantScaler, as read from the feature values at the first call.
                this.DefaultNormalConditionSliderValue = Utils.GetBrightnessSliderValue(
                    IsolatedStorage.GetDefaultBrightnessValue(DisplaySettingsFeature.BrightnessProfileNormal),
                    App.DisplaySettingsClient.GetFeatureValue(DisplaySettingsFeature.BrightnessConstantScaleMin),
                    App.DisplaySettingsClient.GetFeatureValue(DisplaySettingsFeature.BrightnessConstantScaler), 1.8);
            }

            return this.DefaultNormalConditionSliderValue.Value;
        }

        /// <summary>
        /// Moving the manual sliders writes nothing by itself; the next poll sees the new
        /// positions, and RefreshBrightness writes them. The profiles for the other light
        /// conditions are written directly, because no slider stands for them.
        /// </summary>
        private void Reset_Click(object sender, EventArgs e)
        {
            // Restore sliders to original positions 
            ManualHighSlider.SliderValue = GetDefaultHighBrightnessSliderValue();
            ManualMediumSlider.SliderValue = GetDefaultMediumBrightnessSliderValue();
            ManualLowSlider.SliderValue = GetDefaultLowBrightnessSliderValue();

            // we want to refreh ONLY the brightness type that is currently in use.
            switch (CurrentBrightness)
            {
                case BrightnessCondition.Dark:
                    AutomaticSlider.SliderValue = GetDefaultDarkConditionSliderValue();
                    App.DisplaySettingsClient.SetFeatureValue(DisplaySettingsFeature.BrightnessProfileBright, IsolatedStorage.GetDefaultBrightnessValue(DisplaySettingsFeature.BrightnessProfileBright));
                    App.DisplaySettingsClient.SetFeatureValue(DisplaySettingsFeature.BrightnessProfileNormal, IsolatedStorage.GetDefaultBrightnessValue(DisplaySettingsFeature.BrightnessProfileNormal));
                    break;
                case BrightnessCondition.Bright:
                    AutomaticSlider.SliderValue = GetDefaultBrightConditionSliderValue();
                    App.DisplaySettingsClient.SetFeatureValue(DisplaySettingsFeature.BrightnessProfileDark, IsolatedStorage.GetDefaultBrightnessValue(DisplaySettingsFeature.BrightnessProfileDark));
                    App.DisplaySettingsClient.SetFeatureValue(DisplaySettingsFeature.BrightnessProfileNormal, IsolatedStorage.GetDefaultBrightnessValue(DisplaySettingsFeature.BrightnessProfileNormal));
                    break;
                case BrightnessCondition.Normal:
                    AutomaticSlider.SliderValue = GetDefaultNormalConditionSliderValue();
                    App.DisplaySettingsClient.SetFeatureValue(DisplaySettingsFeature.BrightnessProfileDark, IsolatedStorage.GetDefaultBrightnessValue(DisplaySettingsFeature.BrightnessProfileDark));
                    App.DisplaySettingsClient.SetFeatureValue(DisplaySettingsFeature.BrightnessProfileBright, IsolatedStorage.GetDefaultBrightnessValue(DisplaySettingsFeature.BrightnessProfileBright));
                    break;
                // With no known condition, as in manual mode, all three profiles are written
                // straight from the stored defaults and the automatic slider keeps its position.
                default:
                    // unlikely to happen, but just in case.
                    App.DisplaySettingsClient.SetFeatureValue(DisplaySettingsFeature.BrightnessProfileDark, IsolatedStorage.GetDefaultBrightnessValue(DisplaySettingsFeature.BrightnessProfileDark));
                    App.DisplaySettingsClient.SetFeatureValue(DisplaySettingsFeature.BrightnessProfileBright, IsolatedStorage.GetDefaultBrightnessValue(DisplaySettingsFeature.BrightnessProfileBright));
                    App.DisplaySettingsClient.SetFeatureValue(DisplaySettingsFeature.BrightnessProfileNormal, IsolatedStorage.GetDefaultBrightnessValue(DisplaySettingsFeature.BrightnessProfileNormal));
                    break;
            }

            // One analytics entry is logged per reset, whatever values changed.
            App.Analytics.Logging.LogUserActivity(App.currentScreen, "Brightness reset");
        }

        private void ForcedTimer_Tick(object sender, EventArgs e)
        {
            // Stopping on the first tick turns the shared timer into a one-shot delay started by
            // BrightnessSlider_MouseLeave. The poll then notices the change of IsEnabled and
            // rewrites the manual levels.
            ForcedTimer.Stop();
        }

        /// <summary>
        /// Slider handling in case sliders are changed automatically between enabled and disabled states:
        /// 
        /// - If the slider is in use (have focus), we change to the brightness level that matches the Slider in use.
        /// - In case no sliders have focus, we try to restore to the brightness level that was active before all sliders lost focus
        /// - The previous brightness level is matched against the forced timer to indicate that timer has expired
        /// - Stop the forced timer as soon as any of the sliders gain focus
        /// 
        /// </summary>

        private void BrightnessSlider_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Senders that are not a SliderControl are ignored.
            TouchDisplaySettings.Controls.SliderControl slider = sender as TouchDisplaySettings.Controls.SliderControl;

            if (slider != null)
            {
                // Entering a slider cancels any pending delay, so the preview of that slider
                // starts on the next poll.
                ForcedTimer.Stop();

                // Each SliderTag string maps to a SliderType. An unrecognised tag gives UNKNOWN,
                // which RefreshBrightness and SetManualSliderColors treat like no touched slider.
                switch (slider.SliderTag)
                {
                    case "ManualBrightnessHigh":
                        this.ActiveSlider = SliderType.ManualBrightnessHigh;
                        break;
                    case "ManualBrightnessMedium":
                        this.ActiveSlider = SliderType.ManualBrightnessMedium;
                        break;
                    case "ManualBrightnessLow":
                        this.ActiveSlider = SliderType.ManualBrightnessLow;
                        break;
                    case "AutomaticBrightness":
                        this.ActiveSlider = SliderType.AutomaticBrightness;
                        break;
                    default:
                        this.ActiveSlider = SliderType.UNKNOWN;
                        break;
                }
            }
        }

        private void BrightnessSlider_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            TouchDisplaySettings.Controls.SliderControl slider = sender as TouchDisplaySettings.Controls.SliderControl;

            if (slider != null)
            {
                // Stop then Start restarts the one-second delay from zero, so each release gets
                // the full delay.
                ForcedTimer.Stop();
                ForcedTimer.Start();

                // Clearing the touched slider while the timer runs makes RefreshBrightness skip
                // manual writes until the delay ends.
                this.ActiveSlider = SliderType.NONE;
            }
        }

        private void BrightnessSlider_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            TouchDisplaySettings.Controls.SliderControl slider = sender as TouchDisplaySettings.Controls.SliderControl;

            if (slider != null)
            {
                // A tap also cancels the pending delay.
                ForcedTimer.Stop();

                switch (slider.SliderTag)
                {
                    case "ManualBrightnessHigh":
                        this.ActiveSlider = SliderType.ManualBrightnessHigh;
                        this.RefreshBrightness(); // Makes the slider taps have a more responsive vibe
                        // Colours are updated at once instead of on the next poll.
                        this.SetManualSliderColors();

                        break;
                    case "ManualBrightnessMedium":
                        this.ActiveSlider = SliderType.ManualBrightnessMedium;
                        this.RefreshBrightness(); // Makes the slider taps have a more responsive vibe
                        this.SetManualSliderColors();
                        break;
                    case "ManualBrightnessLow":
                        this.ActiveSlider = SliderType.ManualBrightnessLow;
                        this.RefreshBrightness(); // Makes the slider taps have a more responsive vibe
                        this.SetManualSliderColors();
                        break;
                    case "AutomaticBrightness":
                        // The automatic slider is written on the next poll only; no immediate
                        // refresh happens here.
                        this.ActiveSlider = SliderType.AutomaticBrightness;
                        break;
                    default:
                        this.ActiveSlider = SliderType.UNKNOWN;
                        break;
                }
            }
        }

        /// <summary>
        /// Image slide animation related stuff
        /// </summary>

        // Handles flips on image by calling off animation from storyboard

        private void ImageFlip(object sender, ManipulationDeltaEventArgs e)
        {
            // Only the horizontal part of each manipulation step is used.
            double delta = e.DeltaManipulation.Translation.X;

            // A step of more than 20 units in either direction starts one slide, and further steps
            // are ignored until ImageSlideDone resets slideDir. In right-to-left layouts the
            // storyboards are swapped, so the images follow the finger.
            if (slideDir == NO_SLIDE && delta < -20)
            {
                if (this.LayoutRoot.FlowDirection == FlowDirection.LeftToRight)
                {
                    ImageSlideLeft.Begin();
                    slideDir = SLIDE_LEFT;
                }
                else
                {
                    ImageSlideRight.Begin();
                    slideDir = SLIDE_RIGHT;
                }
            }
            else if (slideDir == NO_SLIDE && delta > 20)
            {
                if (this.LayoutRoot.FlowDirection == FlowDirection.LeftToRight)
                {
                    ImageSlideRight.Begin();
                    slideDir = SLIDE_RIGHT;
                }
                else
                {
                    ImageSlideLeft.Begin();
                    slideDir = SLIDE_LEFT;
                }
            }
            Logging.LogInfo("ColorProfilePage.ImageFlip(): image flipped.");
        }

        // Handles switching of image sources to next image when end of animation is reached

        private void ImageSlideDone(object sender, EventArgs e)
        {
            // Sliding left advances the ring by one, and sliding right steps back by one, both
            // modulo slideAmount; for example, inum 0 becomes 1 or 3.
            if (slideDir == SLIDE_LEFT)
            {
                inum = (inum + 1) % slideAmount;
            }
            if (slideDir == SLIDE_RIGHT)
            {
                inum = (inum + (slideAmount - 1)) % slideAmount;
            }
            // Five sources are loaded around the centre, with 1-based file numbers; for inum 0
            // they are 3, 4, 1, 2, 3, so with four images the far left and far right show the same
            // file.
            string prev = imageFile(((inum + (slideAmount - 2)) % slideAmount) + 1);
            string left = imageFile(((inum + (slideAmount - 1)) % slideAmount) + 1);
            string center = imageFile((inum % slideAmount) + 1);
            string right = imageFile(((inum + 1) % slideAmount) + 1);
            string next = imageFile(((inum + 2) % slideAmount) + 1);
            this.FarLeftImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(prev, UriKind.Relative));
            this.LeftImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(left, UriKind.Relative));
            this.CurrentImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(center, UriKind.Relative));
            this.RightImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(right, UriKind.Relative));
            this.FarRightImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(next, UriKind.Relative));
            // The storyboard is stopped after the sources are swapped, which returns the animated
            // images to their base positions. The constructor calls this method with null
            // arguments while slideDir is NO_SLIDE, which only loads the sources.
            if (slideDir == SLIDE_LEFT)
            {
                ImageSlideLeft.Stop();
            }
            if (slideDir == SLIDE_RIGHT)
            {
                ImageSlideRight.Stop();
            }
            slideDir = NO_SLIDE;
        }

        // Finds file name (with full URI path) of image file

        private string imageFile(int n)
        {
            // Screens with a ScaleFactor up to 100 use the WVGA files, and others use the WXGA
            // files; for example, n 2 at scale 100 gives /Assets/Images/2_WVGA_Brightness.jpg.
            string assetDir = "/Assets/Images";
            string scream = Application.Current.Host.Content.ScaleFactor <= 100 ? "{1}/{0}_WVGA_Brightness.jpg" :
                            "{1}/{0}_WXGA_Brightness.jpg" ;
            return String.Format(scream, n, assetDir);
        }
    }
}
