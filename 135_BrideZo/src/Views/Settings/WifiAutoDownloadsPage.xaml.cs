/*
 * A settings page that shows and edits two stored day counts, one for automatic downloads and one
 * for automatic deletion, through two groups of radio buttons. When the page is built, it loads
 * the user settings from the SettingManager singleton if they are not loaded yet. It then checks
 * the button that matches each stored value. Each group's Checked handler turns the label of the
 * clicked button back into a day count and saves the settings. If the stored value changed, the
 * handler asks the App to reschedule automatic downloads.
 */
using Microsoft.Phone.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using FenreVo.Util;

namespace BrideZo.Views.Settings
{
    public partial class WifiAutoDownloadsPage : PhoneApplicationPage
    {
        public WifiAutoDownloadsPage()
        {
            InitializeComponent();

            // InitializeWifiSettings is async void, so the constructor returns before loading
            // finishes and the buttons may be checked after the page is already shown.
            InitializeWifiSettings();
        }

        /// <summary>
        /// Make sure settings are loaded
        /// </summary>
        public async void InitializeWifiSettings()
        {
            // Settings are loaded only when the shared instance has none, so later visits reuse
            // the cached object.
            if (SettingManager.Instance.UserSettings == null)
            {
                SettingManager.Instance.UserSettings = await SettingManager.LoadSettingsInfo();
            }

            //Sets the layout based on the user's settings
            if (SettingManager.Instance.UserSettings != null)
            {
                // 90000 is the value RadioButtonDownload_Checked stores for the All label; any
                // other unlisted value, such as 0 or 45, checks the Never button.
                switch (SettingManager.Instance.UserSettings.AutoDownloadDays)
                {
                    case 90000:
                        rdoDownloadAll.IsChecked = true;
                        break;
                    case 30:
                        rdoDownload30.IsChecked = true;
                        break;
                    case 60:
                        rdoDownload60.IsChecked = true;
                        break;
                    case 90:
                        rdoDownload90.IsChecked = true;
                        break;
                    case 120:
                        rdoDownload120.IsChecked = true;
                        break;
                    default:
                        rdoDownloadNever.IsChecked = true;
                        break;
                }

                // Deletion has no All option, so e.g. AutoDeleteDays of 90000 or 0 both show Never
                // here.
                switch (SettingManager.Instance.UserSettings.AutoDeleteDays)
                {
                    case 30:
                        rdoDelete30.IsChecked = true;
                        break;
                    case 60:
                        rdoDelete60.IsChecked = true;
                        break;
                    case 90:
                        rdoDelete90.IsChecked = true;
                        break;
                    case 120:
                        rdoDelete120.IsChecked = true;
                        break;
                    default:
                        rdoDeleteNever.IsChecked = true;
                        break;
                }
            }
            else
            {
                // Reached when loading returned null, so both groups fall back to Never.
                rdoDownloadNever.IsChecked = true;
                rdoDeleteNever.IsChecked = true;
            }
        }

        private void RadioButtonDownload_Checked(object sender, RoutedEventArgs e)
        {
            // -1 is never a stored value, so when settings had to be created below, the comparison
            // at the end always counts as a change and rescheduling runs.
            var day = -1;

            if (SettingManager.Instance.UserSettings == null)
            {
                // Creates a default settings object so the assignments below have a target when
                // nothing was loaded.
                SettingManager.Instance.UserSettings = new FenreVo.Model.Shared.SettingsInfo();
            }
            else
            {
                day = SettingManager.Instance.UserSettings.AutoDownloadDays;
            }

            var button = sender as RadioButton;
            // Buttons are identified by comparing their content text with localized resource
            // strings, so labels must match these resources exactly; any unmatched label stores 0.
            if (button.Content.ToString() == BrideZo.Resources.AppResources.ALL)
            {
                SettingManager.Instance.UserSettings.AutoDownloadDays = 90000;
            }
            else if (button.Content.ToString() == BrideZo.Resources.AppResources.DAYS_30)
            {
                SettingManager.Instance.UserSettings.AutoDownloadDays = 30;
            }
            else if (button.Content.ToString() == BrideZo.Resources.AppResources.DAYS_60)
            {
                SettingManager.Instance.UserSettings.AutoDownloadDays = 60;
            }
            else if (button.Content.ToString() == BrideZo.Resources.AppResources.DAYS_90)
            {
                SettingManager.Instance.UserSettings.AutoDownloadDays = 90;
            }
            else if (button.Content.ToString() == BrideZo.Resources.AppResources.DAYS_120)
            {
                SettingManager.Instance.UserSettings.AutoDownloadDays = 120;
            }
            else
            {
                SettingManager.Instance.UserSettings.AutoDownloadDays = 0;
            }

            // Saves on every Checked event, even when the chosen value equals the stored one.
            SettingManager.Instance.SaveSettings();

            //Reschedule the auto downloads if the setting changed
            if (day != SettingManager.Instance.UserSettings.AutoDownloadDays)
            {
                (Application.Current as App).TryToScheduleAutoDownloads();
            }
        }

        private void RadioButtonDelete_Checked(object sender, RoutedEventArgs e)
        {
            // The -1 sentinel makes any stored deletion value count as a change when no settings
            // existed beforehand.
            var day = -1;

            if (SettingManager.Instance.UserSettings != null)
            {
                day = SettingManager.Instance.UserSettings.AutoDeleteDays;
            }

            var button = sender as RadioButton;
            // Same label-to-days mapping as downloads but without an All case, so only 30, 60, 90,
            // 120 or 0 are written.
            if (button.Content.ToString() == BrideZo.Resources.AppResources.DAYS_30)
            {
                SettingManager.Instance.UserSettings.AutoDeleteDays = 30;
            }
            else if (button.Content.ToString() == BrideZo.Resources.AppResources.DAYS_60)
            {
                SettingManager.Instance.UserSettings.AutoDeleteDays = 60;
            }
            else if (button.Content.ToString() == BrideZo.Resources.AppResources.DAYS_90)
            {
                SettingManager.Instance.UserSettings.AutoDeleteDays = 90;
            }
            else if (button.Content.ToString() == BrideZo.Resources.AppResources.DAYS_120)
            {
                SettingManager.Instance.UserSettings.AutoDeleteDays = 120;
            }
            else
            {
                SettingManager.Instance.UserSettings.AutoDeleteDays = 0;
            }

            // A change to the deletion period also triggers the auto-download rescheduling call
            // that follows.
            SettingManager.Instance.SaveSettings();

            //Reschedule the auto downloads if the setting changed
            if (day != SettingManager.Instance.UserSettings.AutoDeleteDays)
            {
                (Application.Current as App).TryToScheduleAutoDownloads();
            }
        }
    }
}
