using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.ComponentModel;
using System.Diagnostics;
using Nokia.FTD.ViewModels;

namespace Nokia.FTD.Views
{
	public partial class MainPage : PhoneApplicationPage
	{
		public MainPage()
		{
			InitializeComponent();

			// Set datacontext to static settings so that title bar will
			// be updated on login state changes
			ApplicationTitle.DataContext = ViewModels.SettingsModel.GetInstance();

			// Get operator name
			UpdateOperatorName();

			ApplicationBarMenuItem settingsmenu = ApplicationBar.MenuItems[0] as ApplicationBarMenuItem;

			settingsmenu.Click += (sender, e) => { NavigationService.Navigate(ViewModels.SettingsModel.SETTINGS_PAGE_URI); };
			
			// Must run first and synchronously: the capability value decides below whether UMTS
			// bands and the version info are requested.
			GetWmrilFtdCaps();
			UpdateGroups();
			UpdateLteBands();
			// Zero, including when the capability query threw, means only the original
			// capabilities, so the extended calls are skipped.
			if (SettingsModel.GetInstance().wmrilFtdCaps != 0)
			{
				UpdateUmtsBands();
				GetNviVersionInfo();
			}
		}

		/// <summary>
		/// Refresh the page DataContext based on current
		/// state of the bridge
		/// </summary>
		private void UpdateDataContext()
		{
			// Create model with FTD groups
			ViewModels.GroupModel model = new ViewModels.GroupModel();

			FtdCellularBridge bridge = FtdCellularBridge.GetInstance();
			FtdGroup[] groups = bridge.Groups;
			if (groups != null)
			{
				foreach(FtdGroup group in groups)
				{
					model.Groups.Add(new ViewModels.GroupViewItem(group));
				}
			}
			
			// Groups stay hidden behind the warning until the continue button is pressed.
			DataContext = model;
		}

		/// <summary>
		/// Get current operator name and update into settingsmodel.
		/// </summary>
		private async void UpdateOperatorName()
		{
			try
			{
				FtdCellularBridge bridge = FtdCellularBridge.GetInstance();

				// Get current operator name
				string name = await bridge.GetOperatorNameAsync();
				
				// Update the value. SettingsModel will trigger NotifyPropertyChanged events.
				SettingsModel.GetInstance().OperatorName = name;
			}
			catch (Exception exception)
			{
				Debug.WriteLine("Failed to get operator name: " + exception);
			}
		}

		/// <summary>
		/// Ask for list of FTD groups/items 
		/// </summary>
		private async void UpdateGroups()
		{
			try
			{
				FtdCellularBridge bridge = FtdCellularBridge.GetInstance();
				await bridge.GetGroupsAsync();
				UpdateDataContext();
			}
			catch (Exception exception)
			{
				Debug.WriteLine("Failed to get groups: " + exception);
			}
		}

		/// <summary>
		/// Asks for LTE band definitions. Only called once during main page construction
		/// </summary>

		private async void UpdateLteBands()
		{
			try
			{
				FtdCellularBridge bridge = FtdCellularBridge.GetInstance();
				ulong bands = await bridge.GetLTEBandsAvailableAsync();
				SettingsModel.GetInstance().LTEAvailableBandsMask = bands;

				// Get current locked band settings.
				ulong lockedBands = await bridge.GetLteBandsLockedAsync();
				// Events are suppressed so that storing the band mask read from the modem does not
				// trigger listeners meant for user changes.
				SettingsModel.GetInstance().SuppressEvents = true;
				SettingsModel.GetInstance().LTELockedBandsMask = lockedBands;
				SettingsModel.GetInstance().SuppressEvents = false;
			}
			catch (Exception exception)
			{
				Debug.WriteLine("Failed to get LTE bands: " + exception);
			}
		}

		/// <summary>
		/// Asks for UMTS band definitions. Only called once during main page construction
		/// </summary>
		
		private async void UpdateUmtsBands()
		{
			try
			{
				FtdCellularBridge bridge = FtdCellularBridge.GetInstance();
				ulong bands = await bridge.GetUMTSBandsAvailableAsync();
				SettingsModel.GetInstance().UMTSAvailableBandsMask = bands;

				// Get current locked band settings.
				ulong lockedBands = await bridge.GetUMTSBandsLockedAsync();
				// Same as for LTE: storing the current locked mask must not trigger change
				// handling.
				SettingsModel.GetInstance().SuppressEvents = true;
				SettingsModel.GetInstance().UMTSLockedBandsMask = lockedBands;
				SettingsModel.GetInstance().SuppressEvents = false;
			}
			catch (Exception exception)
			{
				Debug.WriteLine("Failed to get UMTS bands: " + exception);
			}
		}

		/// <summary>
		/// Asks from WMRIL if there are extended capabilities.
		/// </summary>
		private void GetWmrilFtdCaps()
		{
			try
			{
				FtdCellularBridge bridge = FtdCellularBridge.GetInstance();
				UInt64 wmrilFtdCaps = bridge.GetWMRilFtdCapsSync();

				// Store value to be used by native layer
				SettingsModel.GetInstance().wmrilFtdCaps = wmrilFtdCaps;
			}
			catch (Exception e)
			{
				// A throwing query leaves wmrilFtdCaps unchanged, which is what disables the
				// extended requests.
				Debug.WriteLine("WMRIL does supports only original FTD capabilities: " + e);
			}
		}

		/// <summary>
		/// Asks modem NVI information
		/// </summary>
		private async void GetNviVersionInfo()
		{
			try
			{
				FtdCellularBridge bridge = FtdCellularBridge.GetInstance();
				UInt64 deviceVersion = await bridge.GetNVIVersionInfoAsync();

				// Store value to be used by native layer
				SettingsModel.GetInstance().nviCurrentDeviceVersion = deviceVersion;
			}
			catch (Exception exception)
			{
				Debug.WriteLine("Failed to read nvi version info: " + exception);
			}			
		}

		/// <summary>
		/// Handles and resets FTD group selections and navigates
		/// to item details.
		/// </summary>
		private void GroupListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// If selected index is set to -1 (no selection), do nothing
			ListBox listBox = sender as ListBox;
			// Resetting the selection to -1 below raises this handler again; this return ends that
			// second call.
			if (listBox.SelectedIndex < 0)
			{
				return;
			}

			ViewModels.GroupViewItem item = listBox.SelectedItem as ViewModels.GroupViewItem;

			// Switch to "item details" view if sensible item is selected
			if (item != null)
			{
				// The group Id becomes the "id" query parameter that ItemListPage parses.
				string navigationUri = "/FTDComponent;component/Views/ItemListPage.xaml?id=" + item.Id;
				NavigationService.Navigate(new Uri(navigationUri, UriKind.RelativeOrAbsolute));
			}

			// Reset selection back to "no selection"
			listBox.SelectedIndex = -1;
		}

		protected override void OnNavigatedTo(NavigationEventArgs e)
		{
			base.OnNavigatedTo(e);

			// Init bridge in order to listen events from native code. 
			FtdCellularBridge bridge = FtdCellularBridge.GetInstance();
			// Init runs on every arrival, including returns from other pages, and is paired with
			// Deinit on back key.
			bridge.Init();

            // Remove this page from backstack because of sample logic
            if (NavigationService.CanGoBack)
            {
                // Removing the previous entry makes the back key leave the app from this page.
                NavigationService.RemoveBackEntry();
            }
		}

        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            base.OnBackKeyPress(e);

            // Free bridge, stop receiving callbacks from native code.
            FtdCellularBridge bridge = FtdCellularBridge.GetInstance();
            // Deinit runs even if the base handler cancels the back navigation.
            bridge.Deinit();
        }

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			WarningGrid.Visibility = Visibility.Collapsed;
			ContentGrid.Visibility = Visibility.Visible;
			// The application bar starts hidden in XAML, so settings stay unreachable until the
			// warning is accepted.
			ApplicationBar.IsVisible = true;
		}
	}
}
