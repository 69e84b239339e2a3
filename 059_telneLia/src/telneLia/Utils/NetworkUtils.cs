/*
 * Shows a red toast with a network notification message when the device reports no available
 * network. The status-change handler simply calls the same check. Nothing is shown while a network
 * is available.
 */
using System;
using System.Device.Location;
using System.Net.NetworkInformation;
using System.Windows;
using telneLia;
using Coding4Fun.Toolkit.Controls;
using System.Windows.Media;
using telneLia.Resources;

namespace telneLia.Utils
{
    class NetworkUtils
    {
        public static void NetworkInformation_NetworkStatusChanged(Object sender)
        {
            PrintNetworkStatus();
        }
        public static void PrintNetworkStatus()
        {
            bool isNetworkAvailable = NetworkInterface.GetIsNetworkAvailable();
            if (!isNetworkAvailable)
            {
                // The brush is red despite the variable name; it becomes the toast background.
                SolidColorBrush whiteBrush = new SolidColorBrush(Colors.Red);
                ToastPrompt toast = new ToastPrompt()
                {
                    Background = whiteBrush,
                    Message = AppResources.Network_Notification
                };
                toast.Show();
            }
        }

    }
}
