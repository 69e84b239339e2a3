/*
 * Shows one error message out of several, picked by calling one of the public Setup methods, each
 * of which goes through Setup to show the matching panel and collapse the others. The
 * device-offline and device-location states also rebuild a rich text paragraph, splitting a
 * localized sentence at its "{0}" marker and putting a settings hyperlink in its place. The button
 * events wire handlers directly onto the buttons, while the two link events are raised from the
 * page's own click handlers.
 */
using Drive.Common.Assets.i18n;
using Drive.FrameworkExtensions;
using Drive.Pages.Interfaces;
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Drive.Pages
{
	public partial class CommuteErrorPage : ApplicationPage, ICommuteErrorPage
	{
		/// <summary>
		/// LookingForGPS has no matching panel in Setup, so passing it would collapse all six
		/// panels.
		/// </summary>
		private enum UIState
		{
			NotSupported,
			DeviceOffline,
			AppOffline,
			AppGPSDisabled,
			DeviceGPSDisabled,
			LookingForGPS,
			Disabled,
		}

		public event EventHandler DeviceOfflineLinkClick;
		public event EventHandler LocationSettingsLinkClick;
		/// <summary>
		/// add and remove go straight to the button's Click, so the page stores no delegate and
		/// handlers receive the button as sender.
		/// </summary>
		public event RoutedEventHandler GoOnlineButtonClick
		{
			add { this.GoOnlineButton.Click += value; }
			remove { this.GoOnlineButton.Click -= value; }
		}
		public event RoutedEventHandler EnableMyRouteButtonClick
		{
			add { this.EnableMyRouteButton.Click += value; }
			remove { this.EnableMyRouteButton.Click -= value; }
		}

		public event RoutedEventHandler EnableGPSButtonClick
		{
			add { this.EnableGPSButton.Click += value; }
			remove { this.EnableGPSButton.Click -= value; }
		}

		public CommuteErrorPage()
		{
			InitializeComponent();
		}
		
		public void SetupNotSupportedState()
		{
			this.Setup(UIState.NotSupported);
		}

		public void SetupDeviceOfflineState()
		{
			this.Setup(UIState.DeviceOffline);

			// The blocks are cleared first so that calling this again replaces the paragraph
			// instead of adding a second one.
			DeviceOfflineRichTextBox.Blocks.Clear();
			SolidColorBrush foregroundColor = AppResources.Get<SolidColorBrush>("UI_Application_Foreground_Brush");

			Hyperlink settingsLink = new Hyperlink
			{
				Foreground = foregroundColor,
				MouseOverForeground = foregroundColor
			};
			settingsLink.Inlines.Add(StringResources.WP_Drive_PhoneSettings);
			settingsLink.Click += OnDeviceOfflineLinkClicked;

			string line3 = StringResources.WP_Drive_MyCommute_Error_offline_3.ReplaceBreakTags();
			// The localized text must contain "{0}"; otherwise IndexOf returns -1 and Substring
			// throws. For "Open {0} now", linkIndex is 5, the start is "Open " and the end, from
			// index 5 + 3, is " now", which skips the three marker characters.
			int linkIndex = line3.IndexOf("{0}");
			string line3Start = line3.Substring(0, linkIndex);
			string line3End = line3.Substring(linkIndex + 3);

			DeviceOfflineRichTextBox.Blocks.Add(new Paragraph
			{
				Inlines =
				{
					new LineBreak(),
					line3Start,
					settingsLink,
					line3End
				}
			});
		}

		public void SetupGPSDeviceDisabledState()
		{
			this.Setup(UIState.DeviceGPSDisabled);

			GPSDeviceDisabledRichTextBox.Blocks.Clear();
			SolidColorBrush foregroundColor = AppResources.Get<SolidColorBrush>("UI_Application_Foreground_Brush");
			
			Hyperlink settingsLink = new Hyperlink
			{
				Foreground = foregroundColor,
				MouseOverForeground = foregroundColor
			};
			settingsLink.Inlines.Add(StringResources.WP_Drive_PhoneSettings);
			settingsLink.Click += OnLocationSettingsLinkClicked;

			string line3 = StringResources.WP_Drive_MyCommute_Location_Off_3;
			// The text is split at "{0}" the same way as in the offline state, with the same
			// requirement that the marker is present.
			int linkIndex = line3.IndexOf("{0}");
			string line3Start = line3.Substring(0, linkIndex);
			string line3End = line3.Substring(linkIndex + 3);

			GPSDeviceDisabledRichTextBox.Blocks.Add(new Paragraph
			{
				Inlines =
				{
					new LineBreak(),
					line3Start,
					settingsLink,
					line3End
				}
			});
		}

		public void SetupGPSApplicationDisabledState()
		{
			this.Setup(UIState.AppGPSDisabled);
		}

		public void SetupApplicationOfflineState()
		{
			this.Setup(UIState.AppOffline);
		}

		public void SetupMyRouteDisabledState()
		{
			this.Setup(UIState.Disabled);
		}

		private void OnDeviceOfflineLinkClicked(object sender, RoutedEventArgs e)
		{
			EventHandler handler = this.DeviceOfflineLinkClick;
			// The hyperlink is passed as sender and its RoutedEventArgs as plain EventArgs.
			if (null != handler) handler(sender, e);
		}

		private void OnLocationSettingsLinkClicked(object sender, RoutedEventArgs e)
		{
			EventHandler handler = this.LocationSettingsLinkClick;
			if (null != handler) handler(sender, e);
		}

		private void Setup(UIState state)
		{
			// Each panel is visible only when its own state is passed, so at most one of the six
			// panels shows at a time.
			this.NotSupportedContent.Visibility = state == UIState.NotSupported ? Visibility.Visible : Visibility.Collapsed;
			this.DeviceOfflineContent.Visibility = state == UIState.DeviceOffline ? Visibility.Visible : Visibility.Collapsed;
			this.ApplicationOfflineContent.Visibility = state == UIState.AppOffline ? Visibility.Visible : Visibility.Collapsed;
			this.MyRouteDisabledContent.Visibility = state == UIState.Disabled ? Visibility.Visible : Visibility.Collapsed;
			this.GPSApplicationDisabledContent.Visibility = state == UIState.AppGPSDisabled ? Visibility.Visible : Visibility.Collapsed;
			this.GPSDeviceDisabledContent.Visibility = state == UIState.DeviceGPSDisabled ? Visibility.Visible : Visibility.Collapsed;
		}
	}
}
