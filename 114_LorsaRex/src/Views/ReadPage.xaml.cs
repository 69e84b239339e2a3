using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;

using LorsaRex;
using LorsaRex.Runtime;
using LorsaRex.ViewModels;

namespace LorsaRex.Views
{
	public partial class ReadPage : PhoneApplicationPage
	{
		private bool gEditMode;
		
		private String gGroupType = "";

		public ReadPage()
		{
			this.InitializeComponent();
		}

		private void UpdateDataContext()
		{
			GroupModel groups = new GroupModel();

			LorsaRexCellularBridge ftdBridge = LorsaRexCellularBridge.GetInstance();
			LorsaRexGroup[] ftdGroups = ftdBridge.Groups;
			if (null != ftdGroups)
			{				
				foreach (var item in ftdGroups)
				{					
					if (gGroupType.Equals("data"))
					{ 
						if (null != item)
						{

							// "data" shows only groups with ids 20 to 27, "debug" only 1 to 9; any
							// other group type leaves the list empty.
							if (item.Id > 19 && item.Id < 28)
							{
								groups.Groups.Add(new GroupViewItem(item));
							}
						}
					}
					else if (gGroupType.Equals("debug"))
					{
						if (null != item)
						{
							if ((item.Id > 0 && item.Id < 10))
							{
									groups.Groups.Add(new GroupViewItem(item));
							}
						}
					}
				}
			}

			this.DataContext = groups;
		}

		private async void UpdateGroups()
		{
			try
			{
				LorsaRexCellularBridge ftdBridge = LorsaRexCellularBridge.GetInstance();
				await ftdBridge.GetGroupsAsync();

				// A nonzero code is reported in hex, but the list is still rebuilt from whatever
				// groups the bridge holds.
				int FetchResult = ftdBridge.GetOperationResult();
				if (FetchResult != 0)
				{
					String alertDisplay = "Fetching Groups failed: " + FetchResult.ToString("X8");
					MessageBox.Show(alertDisplay);
				}

				UpdateDataContext();
			}
			catch (Exception ex)
			{
				String alertDisplay = "Fetching Groups Failed: " + ex;
				MessageBox.Show(alertDisplay);
			}
		}

		private void GroupListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			ListBox listBox = sender as ListBox;
			if (listBox.SelectedIndex < 0)
				return;

			GroupViewItem group = listBox.SelectedItem as GroupViewItem;
			if (group != null)
			{
				// The edit flag travels to the details page as "True" or "False" in the query
				// string.
				String uri = "/CyreLia;component/Views/DetailsPage.xaml?id=" + group.Id+ 
					         "&editable=" + gEditMode;
				NavigationService.Navigate(new Uri(uri, UriKind.Relative));
			}
			// Clearing the selection lets the same group be tapped again after coming back; the -1
			// it raises is ignored by the check above.
			listBox.SelectedIndex = -1;
		}

		protected override void OnBackKeyPress(CancelEventArgs e)
		{
			base.OnBackKeyPress(e);
			LorsaRexCellularBridge ftdBridge = LorsaRexCellularBridge.GetInstance();
			// Leaving by Back tears down the shared bridge, so any page reached afterwards has to
			// set it up again.
			ftdBridge.DeInit();
		}


		protected override void OnNavigatedTo(NavigationEventArgs e)
		{
			base.OnNavigatedTo(e);

			String groupType;
			gGroupType = "";
			if (NavigationContext.QueryString.TryGetValue("group", out groupType))
			{
				gGroupType = groupType;
			}

			String editMode;
			if (NavigationContext.QueryString.TryGetValue("editable", out editMode))
			{
				// On a parse failure TryParse writes false, so an invalid value turns edit mode
				// off.
				Boolean.TryParse(editMode, out gEditMode);
			}
			UpdateGroups();

			// When the page before this one is the launcher's main page, its entry is dropped so
			// Back exits instead of returning there.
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

		}

	}
}
