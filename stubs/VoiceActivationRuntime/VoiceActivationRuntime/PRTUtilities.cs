// Stands in for the phone's native VoiceActivationRuntime.PRTUtilities: device reboot and the app's tile. The
// reboot is recorded for the host, not done; the tile's title is taken from the tile XML and recorded.
using System.Linq;
using System.Xml.Linq;
using PhoneHostRuntime;

namespace VoiceActivationRuntime
{
    public static class PRTUtilities
    {
        public static void BootDevice()
        {
            HostRecords.Add("device", "reboot");
        }

        public static void UpdateTile(string appGuid, string tileXml)
        {
            XNamespace wp = "WPNotification";
            HostRecords.Add("tile", appGuid + " title: " + (string)XDocument.Parse(tileXml).Descendants(wp + "Title").FirstOrDefault());
        }
    }
}
