/*
 * Switches the device's USB mode, stored as the first item of group 50, between two named
 * configurations, then moves to a reset-wait page. On navigation RefreshItems reloads the groups,
 * maps the first item's value to usbMode, and UpdatePage checks the matching radio button.
 * ActivateButton_Click writes the chosen configuration name back with the synchronous SetGroup
 * call.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using LorsaRex.Views;
using LorsaRex.Runtime;

namespace LorsaRex.Views
{
    public partial class DiagPage : PhoneApplicationPage
    {
        private enum UsbMode
        {
			USB_MODE_DEFAULT = 0,
			USB_MODE_SERIAL = 1,
			/// <summary>
			/// Implicitly 2; used when the loaded value matches neither configuration name.
			/// </summary>
			USB_MODE_INVALID
        };

        /// <summary>
        /// Static, so the last known mode is kept across page instances.
        /// </summary>
        private static int usbMode = (int)UsbMode.USB_MODE_INVALID;
        private LorsaRexGroup gGroup;
        LorsaRexCellularBridge ftdBridge;
        // Constructor
        public DiagPage()
        {
            InitializeComponent();
        }

        private void UpdatePage()
        {
            MessageArea.Text = "";

                // The invalid value falls to default and shows the unknown-mode message, leaving
                // the radio buttons unchanged.
                switch ( usbMode )
                {
                    case (int)UsbMode.USB_MODE_DEFAULT:
                        RB_default.IsChecked = true;
                        break;
                    case (int)UsbMode.USB_MODE_SERIAL:
                        RB_serial.IsChecked = true;
                        break;
                    default:
                        MessageArea.Text = "Engine returned unknown USB mode";
                        break;
                }
        }


        private void RbClick(object sender, RoutedEventArgs e)
        {
            MessageArea.Text = "";
        }

        private void ActivateButton_Click(object sender, RoutedEventArgs e)
        {
            // Set before the null check, so even an early return leaves usbMode at the default
            // mode.
            usbMode = (int)UsbMode.USB_MODE_DEFAULT;

            MessageArea.Text = "";

            if ((gGroup == null) || (gGroup.Items == null))
            {
                 return;
            }

            if ( RB_default.IsChecked == true )
            {
                usbMode = (int)UsbMode.USB_MODE_DEFAULT;
                gGroup.Items[0].Value = "RetailConfig";
            }
            else
            {
                // With neither button checked, the loaded value is kept but still flagged and
                // sent.
                if ( RB_serial.IsChecked == true )
                {
                    usbMode = (int)UsbMode.USB_MODE_SERIAL;
                    gGroup.Items[0].Value = "SerialCompositeConfig";
                }
            }

            try
            {
                int result;
                
                // The item is flagged as modified before the group is written.
                gGroup.Items[0].IsValueModified = true;
                result = ftdBridge.SetGroup(gGroup);

                // A nonzero result keeps the user on this page with a manual-reboot message.
                if (result != 0)
                {
                    MessageArea.Text = "System reset failed. Please reboot device manually.";
                    return;
                }

                string uri = "/CyreLia;component/Views/ResetWaitPage.xaml";
                NavigationService.Navigate(new Uri(uri, UriKind.Relative));
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Exact string matches only; any other value maps to invalid, and a null group leaves
        /// usbMode unchanged.
        /// </summary>
        private void GetUsbMode(LorsaRexGroup group)
        {
            if ((group != null) && (group.Items != null))
            {
                if(group.Items[0].Value == "RetailConfig")
                {
                    usbMode = (int)UsbMode.USB_MODE_DEFAULT;
                }
                else if(group.Items[0].Value == "SerialCompositeConfig")
                {
                    usbMode = (int)UsbMode.USB_MODE_SERIAL;
                }
                else
                {
                    usbMode = (int)UsbMode.USB_MODE_INVALID;
                }
            }
        }


        private async void RefreshItems()
        {
            try
            {
                ftdBridge = LorsaRexCellularBridge.GetInstance();

                await ftdBridge.GetGroupsAsync();

                  // Group 50 holds the USB configuration item.
                  gGroup = ftdBridge.GroupFromId(50);

                if(gGroup != null)
                {
                    await ftdBridge.GetItemsAsync(gGroup, false);
                    GetUsbMode(gGroup); 
                    UpdatePage();
                }
            }
            catch (Exception)
            { }
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Not awaited, so the back-stack trimming below runs before the radio buttons are
            // updated.
            RefreshItems();

            if (this.NavigationService.CanGoBack)
            {
                string url = this.NavigationService.BackStack.Last().Source.OriginalString;
                string filter = "/Launcher;component/MainPage.xaml";

                if (url != null && url.Contains(filter))
                {
                    this.NavigationService.RemoveBackEntry();
                }
            }
        }
    }
}
