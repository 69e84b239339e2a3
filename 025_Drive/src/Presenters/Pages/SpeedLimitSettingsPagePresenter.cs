/*
 * Binds the speed limit alert page to the guidance settings. On each arrival it sizes and labels
 * two offset sliders for the app's unit system, shows the stored values, and then starts listening
 * to slider changes. Slider values are in km/h or mph and are converted to meters per second
 * before being stored; stored offsets go back to display units through MeasureHelper. Every write
 * is read back from the service, and if the stored value differs from what was written, the page
 * is refreshed from the service.
 */
using Drive.Model;
using Drive.Pages.Interfaces;
using Drive.Services;
using Drive.Services.Interfaces;
using Drive.Utils;
using System;
using System.Device.Location;
using System.Windows;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Drive.Presenters.Pages.Interfaces;
using Drive.FrameworkExtensions;
using Drive.Common.Assets.i18n;

namespace Drive.Presenters.Pages
{
    public class SpeedLimitSettingsPagePresenter : ApplicationPagePresenter
    {
        /// <summary>
        /// Slider maximum for both sliders, in whichever unit is shown.
        /// </summary>
        const double MAX_VALUE_IMPERIAL = 18;
        const double MAX_VALUE_METRIC = 30;
        /// <summary>
        /// Speeds substituted into the two slider titles, in the displayed unit.
        /// </summary>
        const int BOUNDRY_UI_VALUE_IMPERIAL = 50;
        const int BOUNDRY_UI_VALUE_METRIC = 80;
        /// <summary>
        /// Factors from slider units to meters per second: 36 km/h × 1000/3600 = 10 m/s, and 10 mph
        /// × 0.44704 = 4.4704 m/s.
        /// </summary>
        const double KMPH_TO_MPS = (1000.0 / 3600.0);
        const double MPH_TO_MPS = 0.44704;

        ISpeedLimitSettingsPage speedLimitSettingsPage;
        IAppSettingsService appSetting;
        IGuidanceSettingsService guidanceSettings;

        /// <summary>
        /// Only the two toggles are wired here; the slider handlers are attached in OnNavigatedTo
        /// after the first values are loaded.
        /// </summary>
        public override void Setup(IPage page)
        {
            speedLimitSettingsPage = (ISpeedLimitSettingsPage)page;

            speedLimitSettingsPage.NavigatedTo += OnNavigatedTo;
            speedLimitSettingsPage.EnabledItemClick += OnEnabledItemClicked;
            speedLimitSettingsPage.AudioEnabledItemClick += OnAudioEnabledItemClicked;

            appSetting = ApplicationContext.Services.AppSettings;
            guidanceSettings = ApplicationContext.Services.GuidanceSettings;
        }

        /// <summary>
        /// Labels are adjusted before values are loaded. Slider handlers are attached afterwards,
        /// so on the first visit any change events raised while loaded values are applied reach no
        /// handler and are not written back.
        /// </summary>
        private void OnNavigatedTo(object sender, NavigationEventArgs e)
        {
            AdjustUIToAppSystemUnit();
            RefreshValues();

            speedLimitSettingsPage.LowSpeedSliderValueChange += OnLowSpeedSliderValueChanged;
            speedLimitSettingsPage.HighSpeedSliderValueChange += OnHighSpeedSliderValueChanged;
        }

        private void OnHighSpeedSliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            SetHighSpeed(e.NewValue);
        }

        private void OnLowSpeedSliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            SetLowSpeed(e.NewValue);
        }

        private void OnAudioEnabledItemClicked(object sender, RoutedEventArgs e)
        {            
            ToggleAudioEnabled();
        }

        private void OnEnabledItemClicked(object sender, RoutedEventArgs e)
        {
            ToggleSpeedWarnerEnabled();
        }

        /// <summary>
        /// Both sliders get the same maximum and the same "{0} &lt;unit&gt;" format, and both
        /// titles embed the boundary speed formatted that way, e.g. 80 on metric becomes "80 "
        /// followed by the km/h unit text.
        /// </summary>
        private void AdjustUIToAppSystemUnit()
        {
            var isMetric = appSetting.IsMetric;

            var maxValue = isMetric ? MAX_VALUE_METRIC : MAX_VALUE_IMPERIAL;
            speedLimitSettingsPage.LowSpeedMaximum = speedLimitSettingsPage.HighSpeedMaximum = maxValue;
            
            var valueFormat = "{0} " + (isMetric ? StringResources.wp7_drive_unit_kilometersperhour : StringResources.wp7_drive_unit_milesperhour);
            speedLimitSettingsPage.LowSpeedValueFormat = speedLimitSettingsPage.HighSpeedValueFormat = valueFormat;

            var boundryUiValueString = string.Format(valueFormat, isMetric ? BOUNDRY_UI_VALUE_METRIC : BOUNDRY_UI_VALUE_IMPERIAL);
            speedLimitSettingsPage.LowSpeedTitle = string.Format(StringResources.wp7_drive_speed_limit_alert_under, boundryUiValueString);
            speedLimitSettingsPage.HighSpeedTitle = string.Format(StringResources.wp7_drive_speed_limit_alert_above, boundryUiValueString);
        }

        private void RefreshValues()
        {
            bool isMetric = appSetting.IsMetric;
            // Stored offsets are in meters per second; MeasureHelper turns them into readable
            // strings in the display unit, which are parsed back into numbers for the sliders. A
            // string that does not parse leaves its value at 0.
            string lowSpeedValueString = MeasureHelper.GetReadableSpeedMeasure(guidanceSettings.SpeedWarnerLowSpeedOffset, isMetric).Value;
            string highSpeedValueString = MeasureHelper.GetReadableSpeedMeasure(guidanceSettings.SpeedWarnerHighSpeedOffset, isMetric).Value;

            double lowSpeedValue, highSpeedValue;
            Double.TryParse(lowSpeedValueString, out lowSpeedValue);
            Double.TryParse(highSpeedValueString, out highSpeedValue);

            bool enabled = guidanceSettings.SpeedWarnerEnabled;

            speedLimitSettingsPage.SpeedWarnerEnabled = enabled;
            speedLimitSettingsPage.AudioEnabled = guidanceSettings.SpeedWarnerAudioEnabled;
            speedLimitSettingsPage.LowSpeed = lowSpeedValue;
            speedLimitSettingsPage.HighSpeed = highSpeedValue;

        }

        private void SetHighSpeed(double highSpeed)
        {
            double speedValue = ConvertSliderValueToMetersPerSecond(highSpeed);

            guidanceSettings.SpeedWarnerHighSpeedOffset = speedValue;

            // Read back after the write: if the service kept a value other than the one written,
            // the page is reset from the service instead of keeping the slider's value.
            bool isSettingUpdated = (guidanceSettings.SpeedWarnerHighSpeedOffset == speedValue);
            if (!isSettingUpdated)
            {
                RefreshValues();
            }
        }

        private void SetLowSpeed(double lowSpeed)
        {
            // Same write-then-verify as SetHighSpeed, applied to the lower offset.
            double speedValue = ConvertSliderValueToMetersPerSecond(lowSpeed);

            guidanceSettings.SpeedWarnerLowSpeedOffset = speedValue;

            bool isSettingUpdated = (guidanceSettings.SpeedWarnerLowSpeedOffset == speedValue);
            if (!isSettingUpdated)
            {
                RefreshValues();
            }
        }

        private void ToggleAudioEnabled()
        {
            // Toggles from the stored setting rather than from the page's checkbox, then verifies
            // the write like the speed setters do.
            bool audioEnabled = !guidanceSettings.SpeedWarnerAudioEnabled;

            guidanceSettings.SpeedWarnerAudioEnabled = (audioEnabled);

            bool isSettingUpdated = (guidanceSettings.SpeedWarnerAudioEnabled == audioEnabled);
            if (!isSettingUpdated)
            {
                RefreshValues();
            }
        }

        private void ToggleSpeedWarnerEnabled()
        {
            // Same toggle-and-verify pattern as ToggleAudioEnabled, for the warner itself.
            bool speedWarnerEnabled = !guidanceSettings.SpeedWarnerEnabled;

            guidanceSettings.SpeedWarnerEnabled = speedWarnerEnabled;

            bool isSettingUpdated = (guidanceSettings.SpeedWarnerEnabled == speedWarnerEnabled);
            if (!isSettingUpdated)
            {
                RefreshValues();
            }
        }

        private double ConvertSliderValueToMetersPerSecond(double value)
        {
            // The unit system is read on each call, so conversion always uses the current one,
            // e.g. slider 72 on metric gives 72 × 1000/3600 = 20 m/s.
            return value * (appSetting.IsMetric ? KMPH_TO_MPS : MPH_TO_MPS);
        }
    }
}
