using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Navigation;
using DisplaySettingsLibrary;
using Microsoft.Phone.Controls;
using TouchDisplaySettings.RESX;

namespace TouchDisplaySettings
{
    /// <summary>
    /// The colour profile page: the profiles that the display offers (Standard always, Vivid where the vibrant
    /// profile is supported, Cool and Advanced from API version 1.5 on), the display's current one selected; a
    /// profile picked is written to the display as its ColorProfile number.
    /// </summary>
    public partial class ColorProfilePage : PhoneApplicationPage
    {
        private readonly List<ColorProfile> _profiles = new List<ColorProfile>();

        public ColorProfilePage()
        {
            InitializeComponent();
            ColourProfileHeader.Text = AppResources.NwwpDisplaytouchsettingsColourProfileHeaderText;
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            Logging.LogInfo("ColorProfilePage.OnNavigatedTo().");
            base.OnNavigatedTo(e);

            App.currentScreen = "ColorProfilePage";

            ProfilePicker.SelectionChanged -= ProfilePicker_SelectionChanged;
            _profiles.Clear();
            _profiles.Add(ColorProfile.Standard);
            if (App.DisplaySettingsClient.IsFeatureSupported(DisplaySettingsFeature.DisplayIsVibrantProfileSupported))
            {
                _profiles.Add(ColorProfile.Vivid);
            }
            if (Utils.ApiVersion.CompareTo(new Version(1, 5)) >= 0)
            {
                _profiles.Add(ColorProfile.Cool);
                _profiles.Add(ColorProfile.Advanced);
            }

            ProfilePicker.ItemsSource = _profiles.Select(ProfileName).ToList();
            ProfilePicker.SelectedIndex = Math.Max(0, _profiles.IndexOf((ColorProfile)App.DisplaySettingsClient.GetFeatureValue(DisplaySettingsFeature.DisplayColorProfile)));
            ProfilePicker.SelectionChanged += ProfilePicker_SelectionChanged;
        }

        private void ProfilePicker_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ProfilePicker.SelectedIndex < 0)
            {
                return;
            }

            ColorProfile profile = _profiles[ProfilePicker.SelectedIndex];
            Logging.LogInfo("ColorProfilePage.ProfilePicker_SelectionChanged(): " + profile);
            App.DisplaySettingsClient.SetFeatureValue(DisplaySettingsFeature.DisplayColorProfile, (int)profile);
            App.Analytics.Logging.LogUserActivity(App.currentScreen, string.Format(Utils.NAC_EVENT_FORMAT, "ColorProfile", profile));
        }

        private static string ProfileName(ColorProfile profile)
        {
            switch (profile)
            {
                case ColorProfile.Vivid:
                    return AppResources.NwwpDisplaytouchsettingColorProfileVividText;
                case ColorProfile.Cool:
                    return AppResources.NwwpDisplaytouchsettingColorProfileCoolText;
                case ColorProfile.Advanced:
                    return AppResources.NwwpDisplaytouchsettingColorProfileAdvancedText;
                default:
                    return AppResources.NwwpDisplaytouchsettingColorProfileStandardText;
            }
        }
    }
}
