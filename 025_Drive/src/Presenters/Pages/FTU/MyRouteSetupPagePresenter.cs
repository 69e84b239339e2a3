/*
 * Handles the commute setup page of the first-run flow. The cloud info text is chosen once in
 * Setup from the sign-in state at that moment. Starting the first commute goes to the edit page
 * only when the availability service allows commuting, and to an error page otherwise. Finish
 * skips the rest of the flow: it marks both the setup step and the pin step as done.
 */
using System;
using Drive.Common.Assets.i18n;
using Drive.FrameworkExtensions;
using Drive.Model;
using Drive.NoA;
using Drive.Pages.Interfaces.FTU;
using Drive.Services;
using Drive.Services.Interfaces;

namespace Drive.Presenters.Pages.FTU
{
	public class MyRouteSetupPagePresenter : ApplicationPagePresenter
	{
		private const int INTRO_STATE_TIMER_MS = 2000;

		private IMyRouteSetupPage myRouteSetupPage;

		private IMyRouteAvailabilityService myRouteAvailability;

		private IAnalyticsService analytics;

		private INoAService noaService;

		public override void Setup(IPage page)
		{
			myRouteAvailability = ApplicationContext.Services.MyRouteAvailability;
			analytics = ApplicationContext.Services.Analytics;
			noaService = ApplicationContext.Services.NoAService;
			myRouteSetupPage = (IMyRouteSetupPage)page;
			myRouteSetupPage.FinishButtonClick += new System.Windows.RoutedEventHandler(OnFinishButtonClicked);
			myRouteSetupPage.SetupFirstCommuteButtonClick += new System.Windows.RoutedEventHandler(OnSetupFirstCommuteButtonClicked);
			myRouteSetupPage.PageTitle = ApplicationService.ProductNameCapital;
			// Signed-in users get one description and everyone else another. The text is not
			// refreshed by this presenter if the sign-in state changes later.
			myRouteSetupPage.CloudInfoText = noaService.IsSignedIn ? StringResources.WP_Drive_MyCommute_Settings_Descr_4 : StringResources.WP_Drive_MyCommute_Settings_Descr_1;
		}

		private void OnSetupFirstCommuteButtonClicked(object sender, System.Windows.RoutedEventArgs e)
		{
			if (this.myRouteAvailability.CanStartCommuting)
			{
				// Flags the shared commute edit info as a manual creation before the edit page
				// opens.
				ApplicationModel.Instance.CommuteEditInfo.IsManualCreation = true;
				this.analytics.LogEvent("MC_FTU_START");
				NavigationHelper.Navigate("/Pages/CommuteEditPage.xaml");
				return;
			}
			NavigationHelper.Navigate("/Pages/CommuteErrorPage.xaml");
		}

		private void OnFinishButtonClicked(object sender, EventArgs e)
		{
			this.analytics.LogEvent("MC_FTU_SKIP");
			IAppSettingsService appSettings = ApplicationContext.Services.AppSettings;
			appSettings.MyRouteFTUSetupDone = true;
			// Setting the pin flag too means the pin-to-start presenter treats that step as
			// finished when it checks MyRouteFTUPinToStartDone.
			appSettings.MyRouteFTUPinToStartDone = true;
			if (appSettings.MyRouteFTUSetupDone)
			{
				NavigationHelper.NavigateToDefault(this.myRouteSetupPage.Uri);
				NavigationHelper.RemoveBackEntry();
			}
		}
	}
}
