/*
 * Drives a two-state intro, First and Last, on a page behind IMyRouteIntroPage. A DispatcherTimer
 * ticking every 3 seconds moves First to Last and then stops itself, so it advances at most once.
 * The current state is stored in PageState under "introState" on leaving and reapplied on return.
 * The timer restarts only if Last has not been reached. Setup must run before the first
 * NavigatedTo, because the handlers use the timer it creates.
 */
using System;
using Drive.FrameworkExtensions;
using Drive.Pages.Interfaces.FTU;
using Drive.Services;
using Drive.Services.Interfaces;
using Microsoft.Phone.Shell;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace Drive.Presenters.Pages.FTU
{
	public class MyRouteIntroPagePresenter : ApplicationPagePresenter
	{
		private const int INTRO_STATE_TIMER_MS = 3000;

		private IMyRouteIntroPage myRouteIntroPage;

		private System.Windows.Threading.DispatcherTimer introTimer;

		/// <summary>
		/// Starts at First in Setup and only ever moves to Last. It may also be replaced from
		/// PageState.
		/// </summary>
		private MyRouteIntroState introState;

		public override void Setup(IPage page)
		{
			myRouteIntroPage = (IMyRouteIntroPage)page;
			myRouteIntroPage.NextButtonClick += new RoutedEventHandler(OnNextButtonClicked);
			myRouteIntroPage.NavigatedTo += new EventHandler<NavigationEventArgs>(OnNavigatedTo);
			myRouteIntroPage.NavigatedFrom += new EventHandler<NavigationEventArgs>(OnNavigatedFrom);
			introTimer = new System.Windows.Threading.DispatcherTimer();
			introTimer.Interval = TimeSpan.FromMilliseconds(3000.0);
			introTimer.Tick += new EventHandler(OnIntroTimerTicked);
			myRouteIntroPage.PageTitle = ApplicationService.ProductNameCapital;
			introState = MyRouteIntroState.First;
		}

		private void OnNavigatedTo(object sender, NavigationEventArgs e)
		{
			// The saved value is the boxed enum, or after a tombstone possibly its name. ToString
			// followed by Enum.Parse accepts both forms, e.g. Last becomes "Last" and parses back
			// to Last.
			if (myRouteIntroPage.PageState.ContainsKey("introState"))
			{
				string state = myRouteIntroPage.PageState["introState"].ToString();
				introState = (MyRouteIntroState)Enum.Parse(typeof(MyRouteIntroState), state);
				myRouteIntroPage.GoToState(introState, true);
			}
			// Arriving with the state already at Last leaves the timer stopped, so the page rests
			// on the final state.
			if (introState != MyRouteIntroState.Last)
			{
				introTimer.Start();
			}
		}

		private void OnNavigatedFrom(object sender, NavigationEventArgs e)
		{
			introTimer.Stop();
			// Saved on every departure, together with stopping the timer, so no tick fires while
			// the page is away.
			myRouteIntroPage.PageState["introState"] = introState;
		}

		private void OnIntroTimerTicked(object sender, EventArgs e)
		{
			GoToNextState();
		}

		private void OnNextButtonClicked(object sender, EventArgs e)
		{
			IAppSettingsService appSettings = ApplicationContext.Services.AppSettings;
			appSettings.MyRouteFTUIntroDone = true;
			// After the intro-done flag is stored, the app moves to the default page and then
			// RemoveBackEntry is called.
			if (appSettings.MyRouteFTUIntroDone)
			{
				NavigationHelper.NavigateToDefault(myRouteIntroPage.Uri);
				NavigationHelper.RemoveBackEntry();
			}
		}

		private void GoToNextState()
		{
			// Trace: at First a tick sets Last and stops the timer, then GoToState(Last). A tick
			// arriving while already at Last just reapplies Last.
			if (introState == MyRouteIntroState.First)
			{
				introState = MyRouteIntroState.Last;
				introTimer.Stop();
			}
			myRouteIntroPage.GoToState(introState, false);
		}
	}
}
