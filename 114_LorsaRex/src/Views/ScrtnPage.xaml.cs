using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;

using LorsaRex;
using LorsaRex.Runtime;

namespace LorsaRex.Views
{
	public partial class ScrtnPage : PhoneApplicationPage
	{
		private LorsaRexGroup gGroup;
		private LorsaRexCellularBridge ftdBridge;

		public ScrtnPage()
		{
			InitializeComponent();
		}

		private void Trigger_SCRTN()
		{
			// Marking the first item of group 70 as modified is what requests the reboot when the
			// group is written.
			LorsaRexItem item = gGroup.Items[0];
			item.IsValueModified = true;
			ftdBridge.SetGroup(gGroup);
			int SetResult = ftdBridge.GetOperationResult();
			if (SetResult != 0)
			{
				MessageArea.Text = "Phone reboot failed. Please reboot device manually.";
			}
			else
			{
				String uri = "/CyreLia;component/Views/ResetWaitPage.xaml?action=SCRTN";
				NavigationService.Navigate(new Uri(uri, UriKind.Relative));
			}
		}
		

		private async void RefreshItems()
		{

			try
			{
				ftdBridge = LorsaRexCellularBridge.GetInstance();
				await ftdBridge.GetGroupsAsync();

				// Group 70 is requested only after the group list is fetched, and errors here are
				// swallowed.
				gGroup = ftdBridge.GroupFromId(70);
				await ftdBridge.GetItemsAsync(gGroup, false);

				Trigger_SCRTN();
			}
			catch (Exception e)
			{

			}
		}

		protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
		{
			base.OnNavigatedTo(e);

			// If the previous page is the launcher's main page, its back entry is removed so Back
			// does not lead there.
			if (NavigationService.CanGoBack)
			{
				string s = (NavigationService.BackStack.Last<JournalEntry>()).Source.OriginalString;
				string sr = "/Launcher;component/MainPage.xaml";
				if (s != null)
				{
					if (s.Contains(sr))
					{
						NavigationService.RemoveBackEntry();
					}
				}
			}

			// Unlike the reset page, there is no confirmation: the reboot request is sent as soon
			// as the page is opened.
			RefreshItems();

		}

	}
}
