/*
 * Shows the items of one group, chosen by the "id" query parameter, and reloads them on a
 * repeating timer. Arriving on the page loads the items once and starts a DispatcherTimer whose
 * ticks repeat the load, and leaving the page stops it. The start and stop app bar buttons toggle
 * the timer and are always left in opposite enabled states.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Diagnostics;
using System.Linq;
using System.Windows.Threading;
using Nokia.FTD;

namespace Nokia.FTD.Views
{
	public partial class ItemListPage : PhoneApplicationPage
	{
		/// <summary>
		/// Keeps its previous value when no "id" parameter is given, and becomes 0 when the value
		/// does not parse.
		/// </summary>
		private int groupId;
		ApplicationBarIconButton startButton;
		ApplicationBarIconButton stopButton;
		private DispatcherTimer timer;

		public ItemListPage()
		{
			InitializeComponent();

			// Set initial title.
			ApplicationTitle.DataContext = ViewModels.SettingsModel.GetInstance();
			timer = new DispatcherTimer();
			timer.Tick += (sender, e) => { RefreshItems(); };

			// Relies on the XAML app bar having a menu item at index 0 and two buttons, start and
			// then stop; the "as" casts give null otherwise.
			ApplicationBarMenuItem settingsmenu = ApplicationBar.MenuItems[0] as ApplicationBarMenuItem;
			startButton = ApplicationBar.Buttons[0] as ApplicationBarIconButton;
			stopButton = ApplicationBar.Buttons[1] as ApplicationBarIconButton;

			settingsmenu.Click += (sender, e) => { NavigationService.Navigate(ViewModels.SettingsModel.SETTINGS_PAGE_URI); };			
			startButton.Click += (sender, e) => { StartTimer(); };
			stopButton.Click += (sender, e) => { StopTimer(); };

			// Make sure disabled buttons are initialized.
			StopTimer();
		}

		private void StartTimer()
		{
			// Stopping first means a call while the timer is already running restarts it with the
			// current interval.
			timer.Stop();

			// Make sure refresh interval changes are picked before starting the timer
			timer.Interval = TimeSpan.FromSeconds(
				ViewModels.SettingsModel.GetInstance().PollingPeriod);
			timer.Start();

			// Update button states
			startButton.IsEnabled = false;
			stopButton.IsEnabled = true;
		}

		private void StopTimer()
		{
			timer.Stop();

			// Update button states
			startButton.IsEnabled = true;
			stopButton.IsEnabled = false;		
		}

		protected override void OnNavigatedTo(NavigationEventArgs e)
		{
			base.OnNavigatedTo(e);

			string id;

			// Obtain the groupId from page query parameters
			if (NavigationContext.QueryString.TryGetValue("id", out id))
			{
				int.TryParse(id, out this.groupId);
			}

			// Get the items from native layer and update UI date context
			RefreshItems();
			// Loading right away shows items without waiting a full period; with PollingPeriod 5
			// the timer then reloads every 5 seconds.
			StartTimer();
		}

		protected override void OnNavigatedFrom(NavigationEventArgs e)
		{
			base.OnNavigatedFrom(e);
			StopTimer();
		}

		/// <summary>
		/// Errors are caught here because no caller can await an async void method; a tick can
		/// start a new load while an earlier one is still awaiting.
		/// </summary>
		private async void RefreshItems()
		{
			try
			{
				FtdCellularBridge bridge = FtdCellularBridge.GetInstance();
				FtdGroup group = bridge.GroupFromId(this.groupId);

				await bridge.GetItemsAsync(group);
				UpdateDataContext(group);
			}
			catch (Exception exception)
			{
				System.Diagnostics.Debug.WriteLine("Failed to get items: " + exception);
			}
		}

		/// <summary>
		/// Updates  the page DataContext with updated values.
		/// </summary>
		private void UpdateDataContext(FtdGroup group)
		{
			ViewModels.ItemModel model = new ViewModels.ItemModel();

			if (group != null)
			{
				model.GroupName = group.Name;
				if (group.Items != null)
				{
					foreach (FtdItem item in group.Items)
					{
						model.DetailItems.Add(new ViewModels.ItemViewItem(item));
					}
				}
			}

			// Replaced with a new model on each load; a null group or null Items list gives an
			// empty model.
			DataContext = model;
		}
	}
}
