/*
 * Shows and hides a busy overlay popup with a progress bar. Setting IsOpen only queues the visual
 * changes on the UI dispatcher, so the getter may still report the old state right after a set.
 */
using BaseRadioControllers.Controller;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Mirovia.Radio.Pages
{
	public partial class BusyPopupControl : UserControl
	{
		public bool IsOpen
		{
			get
			{
				return BusyPopup.IsOpen;
			}
			set
			{
				if (value)
				{
					Deployment.Current.Dispatcher.BeginInvoke(() =>
					{
						InitOrientation();
						// Fully transparent when the application flag asks for it, otherwise
						// dimmed to 0.75.
						BusyBackgroundGrid.Background.Opacity = BaseRadioApplication.BusyTransparentBackground ? 0 : 0.75;
						BusyPopup.IsOpen = true;
						progressBar.IsIndeterminate = true;
						progressBar.Visibility = Visibility.Visible;
						// The connecting text appears only until launch data reaches COMPLETE.
						ConnectingText.Visibility = (BaseRadioApplication.GetLaunchDataController().LaunchState == BaseRadioLaunchDataController.LaunchStates.COMPLETE) ? Visibility.Collapsed : Visibility.Visible;
					});
				}
				else
				{
					Deployment.Current.Dispatcher.BeginInvoke(() =>
					{
						BusyBackgroundGrid.Background.Opacity = 1;
						// Resetting the flag on close makes a transparent background apply to one
						// showing only.
						BaseRadioApplication.BusyTransparentBackground = false;
						BusyPopup.IsOpen = false;
						progressBar.IsIndeterminate = false;
						progressBar.Visibility = Visibility.Collapsed;
						ConnectingText.Visibility = Visibility.Collapsed;
					});
				}
			}
		}

		public BusyPopupControl()
		{
			InitializeComponent();
		}

		public void InitOrientation()
		{
			// The frame orientation's name is used directly as the visual state name to switch to.
			var orientation = BaseRadioApplication.getInstance().RootFrame.Orientation.ToString();
			VisualStateManager.GoToState(this, orientation, false);
		}
	}
}
