/*
 * Registers two device-specific parameters on top of those set up by WTParamsCommon: a device
 * model string and a connection type label. Both are registered with caching, so each is computed
 * on its first query through this instance. The same string is returned after that, even if the
 * device later changes networks.
 */
using Microsoft.Phone.Info;
using Microsoft.Phone.Net.NetworkInformation;
using Cysarex.Mobile.Analytics.Storeage;

namespace Cysarex.Mobile.Analytics.Events.WP7
{
    public class WTWP7Parameters : WTParamsCommon
    {
        public WTWP7Parameters(WTDCConfig config, WTKeyValuePairStore KVPStore)
            : base(config, KVPStore)
        {

            // Joins the manufacturer and the device name with one space, so values "A" and "B"
            // give "A B".
            AddParam("WT.dm", () =>
                {
                    var manufacture = DeviceExtendedProperties.GetValue("DeviceManufacturer").ToString();
                    var deviceName = DeviceExtendedProperties.GetValue("DeviceName").ToString();
                    return manufacture + " " + deviceName;
                }, true);
            AddParam("WT.ct", () =>
            {
                try
                {
                    NetworkInterfaceType networkInterfaceType = NetworkInterface.NetworkInterfaceType;
                    // Any interface type not listed below becomes "Unknown".
                    switch (networkInterfaceType)
                    {
                        case NetworkInterfaceType.None:
                            return "None";
                        case NetworkInterfaceType.Ethernet:
                            return "Ethernet";
                        case NetworkInterfaceType.MobileBroadbandGsm:
                            return "GSM";
                        case NetworkInterfaceType.MobileBroadbandCdma:
                            return "CDMA";
                        case NetworkInterfaceType.Wireless80211:
                            return "Wifi";
                        default:
                            return "Unknown";
                    }
                }
                catch (System.Threading.ThreadAbortException)
                {
                    // An aborted thread yields an empty string, and because this parameter is
                    // cached, that empty string becomes the stored value for the key.
                    WTLogger.d("ThreadAbortException: Most likly the user quit the applicaiton in the middle of us collecting the NetworkInterfaceType.", null);
                    return "";
                }


            }, true);
        }
    }
}
