/*
 * Page shown while there is no connection. It listens for device network changes and, once a
 * network is available, switches to the "Internet" visual state through the Dispatcher. The
 * Dispatcher is used because the state change must run on the UI thread.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using Microsoft.Phone.Net.NetworkInformation;

namespace Telnezo.Pages
{
    public partial class NoConnectionPage : PageBasedView
    {
        public NoConnectionPage()
        {
            this.InitializeComponent();

            DeviceNetworkInformation.NetworkAvailabilityChanged += this.OnDeviceNetworkAvailabilityChanged;
        }

        void OnDeviceNetworkAvailabilityChanged(object sender, Microsoft.Phone.Net.NetworkInformation.NetworkNotificationEventArgs e)
        {
            if (DeviceNetworkInformation.IsNetworkAvailable)
                Dispatcher.BeginInvoke(() => VisualStateManager.GoToState(this, "Internet", true));
        }
    }
}
