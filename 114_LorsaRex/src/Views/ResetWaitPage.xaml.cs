using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using System.Threading;
using LorsaRex;
using LorsaRex.Runtime;

namespace LorsaRex.Views
{
	public partial class ResetWaitPage : PhoneApplicationPage
	{

		public ResetWaitPage()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The loop has no exit, so the thread running it never returns.
		/// </summary>
		void FreezeDeviceFunc()
		{
			bool Spin = true;
			SpinWait spinner = new SpinWait();
			while(Spin)
			{
				spinner.SpinOnce();
			}
		}

		protected override void OnGotFocus(RoutedEventArgs e)
		{
			base.OnGotFocus(e);
			// Called on focus, so the UI thread stays occupied from then on and the page no longer
			// responds.
			this.FreezeDeviceFunc();
		}

		protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
		{
			// Cancelling Back keeps the user on this screen while shutdown runs.
			e.Cancel = true;
		}

		protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
		{
			// Any action other than "rtn" or "SCRTN" leaves the message text empty.
			if (NavigationContext.QueryString.ContainsKey("action") && NavigationContext.QueryString["action"].Equals("rtn"))
			{
				textBlockMsg.Text = "Phone shutdown is in progress...\n Phone will reboot and reset.";
			}
			else if (NavigationContext.QueryString.ContainsKey("action") && NavigationContext.QueryString["action"].Equals("SCRTN"))
			{
				textBlockMsg.Text = "Phone shutdown is in progress...\n Your device will reboot.";
			}
		}
	}
}
