/*
 * Runs the final pin-to-start step of the commute setup flow. Setup marks setup as done, logs the
 * finish event and clears the back stack as soon as the presenter is attached. On arrival, a page
 * whose pin step is already done is left for the default page when reached by Back. Otherwise a
 * sample live tile is built as a preview. The pin button marks the pin step done, then either
 * creates an empty tile or, if a commute tile already exists, goes to the default page.
 */
using System;
using Drive.Common.Assets.i18n;
using Drive.Common.Controls;
using Drive.Common.Utils;
using Drive.Controls;
using Drive.Entities;
using Drive.FrameworkExtensions;
using Drive.Model;
using Drive.Pages.Interfaces.FTU;
using Drive.Services;
using Drive.Services.Interfaces;
using Drive.Utils;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace Drive.Presenters.Pages.FTU
{
	public class MyRoutePinToStartPagePresenter : ApplicationPagePresenter
	{
		private IMyRoutePinToStartPage myRoutePinToStartPage;

		private IAppSettingsService appSettings;

		private IAnalyticsService analytics;

		public override void Setup(IPage page)
		{
			analytics = ApplicationContext.Services.Analytics;
			myRoutePinToStartPage = (IMyRoutePinToStartPage)page;
			myRoutePinToStartPage.NavigatedTo += new EventHandler<System.Windows.Navigation.NavigationEventArgs>(OnNavigatedTo);
			myRoutePinToStartPage.PinToStartButtonClick += new System.Windows.RoutedEventHandler(OnPinToStartButtonClicked);
			myRoutePinToStartPage.PageTitle = ApplicationService.ProductNameCapital;
			appSettings = ApplicationContext.Services.AppSettings;
			appSettings.MyRouteFTUSetupDone = true;
			analytics.LogEvent("MC_FTU_FINISHED");
			// All back entries are removed here, so the setup pages before this one can no longer
			// be reached with Back.
			NavigationHelper.RemoveAllBackEntries();
		}

		private void OnNavigatedTo(object sender, System.Windows.Navigation.NavigationEventArgs e)
		{
			if (appSettings.MyRouteFTUPinToStartDone)
			{
				// Only Back arrivals are redirected. A pin-done page reached any other way stays
				// and shows nothing new.
				if (e.NavigationMode == System.Windows.Navigation.NavigationMode.Back)
				{
					NavigationHelper.NavigateToDefault(myRoutePinToStartPage.Uri);
					return;
				}
			}
			else
			{
				// Scheduled through Deferred.Execute with a delay argument of 0 rather than built
				// inline during the navigation event.
				Deferred.Execute(new Action(SetupFakeTile), 0);
			}
		}

		private void OnPinToStartButtonClicked(object sender, EventArgs e)
		{
			appSettings.MyRouteFTUPinToStartDone = true;
			if (appSettings.MyRouteFTUPinToStartDone)
			{
				// With no commute tile found, an empty tile is created and the page stays put.
				// Navigation to the default page happens only when a tile already exists.
				if (MyRouteTileHelper.FindCommuteTile() == null)
				{
					LiveTileHelper.CreateEmptyTile();
					return;
				}
				NavigationHelper.NavigateToDefault(myRoutePinToStartPage.Uri);
			}
		}

		/// <summary>
		/// Fills a sample tile with fixed values: 45 minutes travel and estimate, a traffic
		/// warning, the localized placeholder work destination, and every status flag true. It then
		/// switches the FakeMenuTile host to its "ContentVisible" visual state without a
		/// transition.
		/// </summary>
		private void SetupFakeTile()
		{
			MyRouteMenuTileInfo myRouteMenuTileInfo = new MyRouteMenuTileInfo();
			myRouteMenuTileInfo.TravelTime = TimeSpan.FromMinutes(45.0);
			myRouteMenuTileInfo.EstimatedTime = TimeSpan.FromMinutes(45.0);
			myRouteMenuTileInfo.Warning = WarningLevel.TrafficWarning;
			myRouteMenuTileInfo.DestinationName = StringResources.WP_Drive_FTU_Fake_Work;
			myRouteMenuTileInfo.HasCommute = true;
			myRouteMenuTileInfo.IsOnline = true;
			myRouteMenuTileInfo.GPSEnabled = true;
			myRouteMenuTileInfo.IsUserEnabled = true;
			MyRouteFakeLiveTile control = new MyRouteFakeLiveTile();
			control.Update(myRouteMenuTileInfo);
			myRoutePinToStartPage.FakeMenuTile.Content = control;
			System.Windows.VisualStateManager.GoToState(myRoutePinToStartPage.FakeMenuTile, "ContentVisible", false);
		}
	}
}
