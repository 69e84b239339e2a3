using System.Linq;
using System.Xml.Linq;
using WelveNix;
using Xunit;

namespace Tests.WelveNix
{
    public class DeviceHelperTests
    {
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

        private static readonly XNamespace Wp = "WPNotification";

        [Fact]
        public void ToastNamesTheDevice_AndLaunchesItsFirstConnectPage()
        {
            XElement toast = XElement.Parse(new DeviceHelper(new Texts()).ToastXml("Headset", "BH-121", "00:1A:7D").GetXml());
            Assert.Equal("BH-121 connected", toast.Descendants("text").First().Value);
            Assert.Equal("/Protocol?encodedLaunchUri=nokia-accessories-first-connect%3A%2F%2FHeadset%3F00%3A1A%3A7D", (string)toast.Attribute("launch"));
        }

        [Fact]
        public void AppTileBackTellsWhatIsConnected_AndNothingConnectedClearsIt()
        {
            DeviceHelper helper = new DeviceHelper(new Texts());
            XDocument one = XDocument.Parse(helper.GetAppTileTemplate(1, "BH-121"));
            Assert.StartsWith("<?xml version=\"1.0\"?>", helper.GetAppTileTemplate(1, "BH-121"));
            Assert.Equal("/Pages/MainPage.xaml", (string)one.Descendants(Wp + "Tile").Single().Attribute("Id"));
            Assert.Equal("Accessories", one.Descendants(Wp + "Title").Single().Value);
            Assert.Equal("BH-121 is connected", one.Descendants(Wp + "BackContent").Single().Value);
            Assert.Null(one.Descendants(Wp + "BackContent").Single().Attribute("Action"));

            XDocument three = XDocument.Parse(helper.GetAppTileTemplate(3, "BH-121"));
            Assert.Equal("3 devices connected", three.Descendants(Wp + "WideBackContent").Single().Value);

            XDocument none = XDocument.Parse(helper.GetAppTileTemplate(0, "BH-121"));
            foreach (string item in new[] { "BackTitle", "BackContent", "WideBackContent" })
                Assert.Equal("Clear", (string)none.Descendants(Wp + item).Single().Attribute("Action"));
            Assert.Equal("", none.Descendants(Wp + "BackContent").Single().Value);
        }
    }
}
