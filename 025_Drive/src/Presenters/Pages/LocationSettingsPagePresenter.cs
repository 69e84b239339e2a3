/*
 * Binds the location settings page's toggle to appSettings.LocationEnabled and opens the privacy
 * policy link. The toggle writes the setting at once. The page value is reloaded from settings on
 * each navigation and whenever a write does not take effect.
 */
using System;
using Drive.FrameworkExtensions;
using Drive.Pages.Interfaces;
using Drive.Services;
using Drive.Services.Interfaces;
using Drive.Controls.Toolkit;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;

namespace Drive.Presenters.Pages
{
  public class LocationSettingsPagePresenter : ApplicationPagePresenter
  {
    private ILocationSettingsPage locationSettingsPage;

    private IAppSettingsService appSettings;

    public override void Setup(IPage page)
    {
      appSettings = ApplicationContext.Services.AppSettings;
      locationSettingsPage = (ILocationSettingsPage)page;
      locationSettingsPage.NavigatedTo += new EventHandler<NavigationEventArgs>(OnNavigatedTo);
      locationSettingsPage.LocationItemClick += new EventHandler<RoutedEventArgs>(OnLocationItemClicked);
      locationSettingsPage.PrivacyPolicyTap += new EventHandler<GestureEventArgs>(OnPrivacyPolicyTapped);
    }

    private void OnNavigatedTo(object sender, NavigationEventArgs e)
    {
      SetupPageValues();
    }

    private void OnLocationItemClicked(object sender, RoutedEventArgs e)
    {
      bool isChecked = (sender as ToggleSwitch).IsChecked.Value;
      appSettings.LocationEnabled = isChecked;
      // Reading the setting back detects a write the settings service did not keep, and then the
      // toggle is reset to the stored value. For example, requesting true while the setting stays
      // false turns the switch back off.
      bool locationEnabled = appSettings.LocationEnabled == isChecked;
      if (!locationEnabled)
      {
        SetupPageValues();
      }
    }

    private void OnPrivacyPolicyTapped(object sender, GestureEventArgs e)
    {
      Uri uri = new Uri("http://privacy.example/privacy/services/map-apps", UriKind.Absolute);
      GoToSite(uri);
    }

    private void SetupPageValues()
    {
      bool locationEnabled = appSettings.LocationEnabled;
      locationSettingsPage.IsLocationOn = locationEnabled;
    }

    private void GoToSite(Uri uri)
    {
      bool online = appSettings.Online;
      // When offline, the same action is handed to the go-online dialog instead of running at
      // once.
      Action action = () => FwUtils.OpenExternalLink(uri);
      if (online)
      {
        action();
        return;
      }
      locationSettingsPage.ShowGoOnlineDialog(action);
    }
  }
}
