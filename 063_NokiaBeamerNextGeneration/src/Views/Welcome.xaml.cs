/*
 * Welcome page whose paragraph text is generated by the localization helper. On arrival it clears
 * the navigation history, and tapping accept saves the acceptance flag before moving on to help.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Nokia.Beamer.NextGeneration.L10n;
using Microsoft.Phone.Shell;

namespace Nokia.Beamer.NextGeneration.Views
{
	public partial class Welcome : PhoneApplicationPage
	{
		public Welcome()
		{
            App.SetFlowDirection(this);
			InitializeComponent();
            LocalizationHelper.GenerateParagraphContent(startingApp_paragraph);
		}
        
		/// <summary>
		/// Emptying the back stack means pressing back from here leaves the app rather than
		/// returning to an earlier page.
		/// </summary>
		protected override void OnNavigatedTo(NavigationEventArgs e)
		{
			// Remove backstack to view
			while (NavigationService.BackStack.Count() > 0)
			{
				NavigationService.RemoveBackEntry();
			}
			base.OnNavigatedTo(e);
		}

        /// <summary>
        /// The flag is saved before navigating, so it persists even if the app is closed on the
        /// help page.
        /// </summary>
        private void Accept_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            AppSettings.AcceptedWelcomeComplete = true;
            AppSettings.Save();
            BeamerNavigator.NavigateToHelp();
        }
	}
}
