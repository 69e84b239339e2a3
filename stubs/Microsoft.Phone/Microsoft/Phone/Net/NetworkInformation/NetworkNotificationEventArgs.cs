// Stands in for the phone's Microsoft.Phone.Net.NetworkInformation.NetworkNotificationEventArgs (Microsoft.Phone.dll).
using System;

namespace Microsoft.Phone.Net.NetworkInformation
{
    public class NetworkNotificationEventArgs : EventArgs
    {
        public NetworkNotificationEventArgs(NetworkNotificationType notificationType, NetworkInterfaceInfo networkInterface)
        {
            NotificationType = notificationType;
            NetworkInterface = networkInterface;
        }

        public NetworkNotificationType NotificationType { get; private set; }

        public NetworkInterfaceInfo NetworkInterface { get; private set; }
    }
}
