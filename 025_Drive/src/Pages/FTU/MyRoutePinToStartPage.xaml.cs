/*
 * Exposes the pin-to-start page's button click, title text and sample tile to outside code, with
 * the click wired straight to the button.
 */
using Drive.FrameworkExtensions;
using Drive.Pages.Interfaces.FTU;
using System.Windows;
using Drive.Controls;

namespace Drive.Pages.FTU
{
	public partial class MyRoutePinToStartPage : ApplicationPage, IMyRoutePinToStartPage
	{
		public event RoutedEventHandler PinToStartButtonClick
		{
			add { this.PinToStartButton.Click += value; }
			remove { this.PinToStartButton.Click -= value; }
		}

		public string PageTitle
		{
			set { this.pageTitle.Text = value; }
		}

		public MenuTile FakeMenuTile
		{
			get { return this.FakeTrafficTile; }
		}

		public MyRoutePinToStartPage()
		{
			this.InitializeComponent();
		}
	}
}
