/*
 * On arrival, launches the ms-settings-networkprofileupdate: URI through the system launcher and
 * then terminates the app, after pruning a launcher entry from the back stack.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace LorsaRex.Views
{
	public partial class UpdatePage : PhoneApplicationPage
	{
		public UpdatePage()
		{
			InitializeComponent();
		}

		protected override void OnNavigatedTo(NavigationEventArgs e)
		{
			// LaunchUpdate is async void and not awaited, so the back-stack check below runs
			// before the launch finishes; Terminate runs only once LaunchUriAsync returns.
			LaunchUpdate();
            if (NavigationService.CanGoBack)
            {
                string previousPageUri = NavigationService.BackStack.Last().Source.OriginalString;
                string launcherMainPageUri = "/Launcher;component/MainPage.xaml";
                if (previousPageUri != null && previousPageUri.Contains(launcherMainPageUri))
                {
                    NavigationService.RemoveBackEntry();
                }
            } 

		}

		private async void LaunchUpdate()
		{
			string os_command = "ms-settings-networkprofileupdate:";
			Uri os_uri = new Uri(os_command);
			await Windows.System.Launcher.LaunchUriAsync(os_uri);
			Application.Current.Terminate();
		}
	}
}
