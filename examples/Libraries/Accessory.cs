// 033: the toast that the accessories agent shows when an accessory connects, and the app tile for the connected count.
using System;
using WelveNix;

namespace LibrariesExample
{
    internal static class Accessory
    {
        public static int Run(string[] args)
        {
            var helper = new DeviceHelper(new Texts());
            Console.WriteLine("Toast: " + helper.ToastXml(args[0], args[1], args[2]).GetXml());
            Console.WriteLine("Tile: " + helper.GetAppTileTemplate(int.Parse(args[3]), args[1]));
            return 0;
        }

        /// <summary>The caller's strings, as its resource file gives them.</summary>
        private sealed class Texts : IStringResources
        {
            public string Text(string id)
            {
                switch (id)
                {
                    case "NLNokiaDeviceHubConnectedToastText": return "{0} connected";
                    case "NLNokiaDeviceHubTileText": return "Accessories";
                    case "NLNokiaDeviceHubConnectedStatusTileText": return "{0} is connected";
                    case "NLNokiaDeviceHubDevicesConnectedTileText": return "{0} devices connected";
                    default: return string.Empty;
                }
            }
        }
    }
}
