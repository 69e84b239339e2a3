using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;

using LorsaRex;
using LorsaRex.Runtime;

namespace LorsaRex.Views
{
	public partial class RtnPage : PhoneApplicationPage
	{
		private LorsaRexGroup gGroup;
		private LorsaRexCellularBridge ftdBridge;

		public RtnPage()
		{
			InitializeComponent();
		}

		
		private void Trigger_RTN()
		{
			// Setting the first item of group 60 marked as modified is what requests the reset
			// from the bridge.
			LorsaRexItem item = gGroup.Items[0];
			item.IsValueModified = true;
			ftdBridge.SetGroup(gGroup);
			// Only a zero result moves on to the waiting screen; otherwise the user is asked to
			// reset by hand.
			int SetResult = ftdBridge.GetOperationResult();
			if (SetResult != 0)
			{
				MessageArea.Text = "Phone reset failed. Please reset device manually.";
			}
			else
			{
				String uri = "/CyreLia;component/Views/ResetWaitPage.xaml?action=rtn";
				NavigationService.Navigate(new Uri(uri, UriKind.Relative));
			}
		}
		
		private async void RefreshItems()
		{

			try
			{
				ftdBridge = LorsaRexCellularBridge.GetInstance();
				await ftdBridge.GetGroupsAsync();

				// Group 60 is looked up only after the group list is fetched; if it cannot be
				// found, the failure is swallowed below.
				gGroup = ftdBridge.GroupFromId(60);
				await ftdBridge.GetItemsAsync(gGroup, false);

				Trigger_RTN();
			}
			catch (Exception e)
			{

			}
		}

		protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
		{
			base.OnNavigatedTo(e);

			// The page is hidden while the confirmation is up, so only the dialog is visible.
			LayoutRoot.Visibility = Visibility.Collapsed;

			MessageBoxResult res = MessageBox.Show("This operation will reset your phone to factory defaults. All personal information will be lost. Do you want to continue?", "WARNING:", MessageBoxButton.OKCancel);
			if (MessageBoxResult.OK == res)
			{
				RefreshItems();
			}
			else
			{
				// Cancelling closes the whole application, not just this page.
				Application.Current.Terminate();
			}


		}

	}

}
