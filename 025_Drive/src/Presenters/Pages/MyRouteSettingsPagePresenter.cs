/*
 * Runs the commute settings page: the on/off switch, the pin-to-start link, auto sync and scroll
 * state. The switch is edited on a local copy and written to app settings only when the user
 * leaves by Back. Forward departures park it in PageState, and a Back return restores it from
 * there. Auto sync depends on the sign-in state: it is forced off on arrival when signed out, and
 * a click while signed out turns it on and starts sign-in.
 */
using System.Windows;
using System.Windows.Navigation;
using Drive.Common.Assets.i18n;
using Drive.Common.Utils;
using Drive.FrameworkExtensions;
using Drive.Pages.Interfaces;
using Drive.Services;
using Drive.Services.Interfaces;
using Drive.Utils;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace Drive.Presenters.Pages
{
	public class MyRouteSettingsPagePresenter : ApplicationPagePresenter
	{
		private Drive.Pages.Interfaces.IMyRouteSettingsPage myRouteSettingsPage;

		private Drive.Services.Interfaces.IAppSettingsService appSettings;

		private Drive.Services.Interfaces.IAnalyticsService analytics;

		private Drive.NoA.INoAService noaService;

		/// <summary>
		/// Working copy of the switch. Trace: loaded as true on a new visit and clicked to false. A
		/// forward departure stores false in PageState while settings still hold true. The Back
		/// return reads false, and a Back departure finally writes false to settings.
		/// </summary>
		private bool myRouteUserEnabled;

		public override void Setup(Drive.FrameworkExtensions.IPage page)
		{
			this.appSettings = ApplicationContext.Services.AppSettings;
			this.analytics = ApplicationContext.Services.Analytics;
			this.noaService = ApplicationContext.Services.NoAService;
			this.myRouteSettingsPage = (Drive.Pages.Interfaces.IMyRouteSettingsPage)page;
			this.myRouteSettingsPage.NavigatedTo += new System.EventHandler<System.Windows.Navigation.NavigationEventArgs>(this.OnNavigatedTo);
			this.myRouteSettingsPage.NavigatedFrom += new System.EventHandler<System.Windows.Navigation.NavigationEventArgs>(this.OnNavigatedFrom);
			this.myRouteSettingsPage.OrientationChanged += new System.EventHandler<Microsoft.Phone.Controls.OrientationChangedEventArgs>(this.OnOrientationChanged);
			this.myRouteSettingsPage.UserEnabledItemClick += new System.EventHandler<System.Windows.RoutedEventArgs>(this.OnUserEnabledItemClicked);
			this.myRouteSettingsPage.PinToStartLinkTap += new System.EventHandler(this.OnPinToStartLinkTapped);
			this.myRouteSettingsPage.AutoSyncItemClick += new System.EventHandler<System.Windows.RoutedEventArgs>(this.OnAutoSyncItemClick);
		}

		private void OnAutoSyncItemClick(object sender, System.Windows.RoutedEventArgs e)
		{
			if (this.noaService.IsSignedIn)
			{
				// Signed in: the setting is flipped and the page mirrors it. E.g. true becomes
				// false and the switch shows off.
				this.appSettings.IsAutoSyncEnabled = !this.appSettings.IsAutoSyncEnabled;
				this.myRouteSettingsPage.IsAutoSyncEnabled = this.appSettings.IsAutoSyncEnabled;
				return;
			}
			// Signed out: the setting is stored as on before sign-in is started, rather than being
			// toggled.
			this.appSettings.IsAutoSyncEnabled = true;
			this.noaService.SignIn(false, false);
		}

		private void OnPinToStartLinkTapped(object sender, System.EventArgs e)
		{
			// A null result means no commute tile is pinned, so the tap adds one. Otherwise the
			// existing tile is removed. Each branch logs its own Action value.
			if (MyRouteTileHelper.FindCommuteTile() == null)
			{
				this.analytics.LogEvent("MC_SETTING_PIN_TO_START", "Action", "Added");
				LiveTileHelper.CreateEmptyTile();
			}
			else
			{
				this.analytics.LogEvent("MC_SETTING_PIN_TO_START", "Action", "Removed");
				MyRouteTileHelper.RemoveCommuteTile();
			}
			// The link text is recomputed from a fresh tile lookup rather than from the branch
			// just taken.
			this.UpdatePinToStartLinkText();
		}

		private void OnUserEnabledItemClicked(object sender, System.Windows.RoutedEventArgs e)
		{
			this.myRouteUserEnabled = !this.myRouteUserEnabled;
			this.UpdateUserEnabledState(this.myRouteUserEnabled);
		}

		private void OnNavigatedTo(object sender, System.Windows.Navigation.NavigationEventArgs e)
		{
			// Any mode other than Back reloads the switch from settings. A Back return uses the
			// PageState copy when one exists, and keeps the in-memory value when it does not.
			if (e.NavigationMode != System.Windows.Navigation.NavigationMode.Back)
			{
				this.SetupInitialPageValues();
			}
			else if (this.myRouteSettingsPage.PageState.ContainsKey("myRouteUserEnabled"))
			{
				this.myRouteUserEnabled = (bool)this.myRouteSettingsPage.PageState["myRouteUserEnabled"];
				this.UpdateUserEnabledState(this.myRouteUserEnabled);
			}
			this.UpdatePinToStartLinkText();
			// While signed out, auto sync is stored as off before the page is updated, so the page
			// never shows it on.
			if (!this.noaService.IsSignedIn)
			{
				this.appSettings.IsAutoSyncEnabled = false;
			}
			this.myRouteSettingsPage.IsAutoSyncEnabled = this.appSettings.IsAutoSyncEnabled;
			this.myRouteSettingsPage.IsSignedIn = this.noaService.IsSignedIn;
			// The scroll position is restored only after tombstoning.
			if (this.myRouteSettingsPage.ComingBackFromTombstoning)
			{
				this.myRouteSettingsPage.PageScrollableContainer.LoadStateFrom(this.myRouteSettingsPage.PageState);
			}
		}

		private void OnNavigatedFrom(object sender, System.Windows.Navigation.NavigationEventArgs e)
		{
			// Only a Back departure commits the switch to settings. Forward departures keep the
			// edit pending in PageState.
			if (e.NavigationMode == NavigationMode.Back)
			{
				this.appSettings.MyRouteUserEnabled = this.myRouteUserEnabled;
			}
			else
			{
				this.myRouteSettingsPage.PageState["myRouteUserEnabled"] = this.myRouteUserEnabled;
			}
			this.myRouteSettingsPage.PageScrollableContainer.SaveStateTo(this.myRouteSettingsPage.PageState);
		}

		private void OnOrientationChanged(object sender, Microsoft.Phone.Controls.OrientationChangedEventArgs e)
		{
			this.myRouteSettingsPage.PageScrollableContainer.Orientation = e.Orientation;
		}

		private void SetupInitialPageValues()
		{
			this.myRouteUserEnabled = this.appSettings.MyRouteUserEnabled;
			this.UpdateUserEnabledState(this.myRouteUserEnabled);
		}

		private void UpdateUserEnabledState(bool userEnabled)
		{
			this.myRouteSettingsPage.UserEnabledItemValue = new bool?(userEnabled);
			if (userEnabled)
			{
				this.myRouteSettingsPage.UserEnabledStateText = StringResources.WP_Drive_MyCommute_Activated;
				// Only the activated explanation goes through ReplaceBreakTags; the deactivated
				// text is used as stored.
				this.myRouteSettingsPage.UserUserEnabledExplanationText = FwUtils.ReplaceBreakTags(StringResources.WP_Drive_MyCommute_Activated_1);
				return;
			}
			this.myRouteSettingsPage.UserEnabledStateText = StringResources.WP_Drive_MyCommute_Deactivated;
			this.myRouteSettingsPage.UserUserEnabledExplanationText = StringResources.WP_Drive_MyCommute_Deactivated_1;
		}

		private void UpdatePinToStartLinkText()
		{
			// Tile presence is checked on each call, not cached.
			bool hasCommuteTile = MyRouteTileHelper.FindCommuteTile() != null;
			this.myRouteSettingsPage.SetupPinToStartLink(hasCommuteTile);
		}
	}
}
