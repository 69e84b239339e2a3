/*
 * Builds the XML payload for a flip tile that summarizes connected accessories and returns it as a
 * string. GetTileTemplate parses a fixed template and sets the tile Id, three image paths and the
 * title text. It does this through two helpers that find elements by their
 * WPNotification-namespaced name, then serializes the document. GetBackContent counts the
 * TileProps entries whose IsConnected is true and supplies the back text. When that text is blank,
 * the back title and back content get an Action attribute of "Clear". TileProps holds the
 * per-accessory fields that both tile builders read.
 */
using Microsoft.Phone.Shell;
using NokiaFrameworkOBAWinPRT;
using LordaDex.Resources;
using System;
using System.Linq;
using System.Xml.Linq;
using Windows.System;
using System.Net.NetworkInformation;

namespace LordaDex
{
    class AccessoriesAppTile
    {
        public string GetTileTemplate(TileProps[] tileProps)
        {
            string backContent = GetBackContent(tileProps);
            // The brace tokens are plain text, not String.Format slots. Each element carrying one
            // is overwritten by a Set call below. The wp prefix maps to the namespace
            // WPNotification, which is why the helpers search for "{WPNotification}" plus the
            // local name.
            string XmlTile = "<?xml version=\"1.0\"?>" +
                "<wp:Notification xmlns:wp=\"WPNotification\" Version=\"2.0\">" +
                "    <wp:Tile Id=\"{0}\" Template=\"FlipTile\">" +
                "      <wp:SmallBackgroundImage>{1}</wp:SmallBackgroundImage>" +
                "      <wp:BackgroundImage>{2}</wp:BackgroundImage>" +
                "      <wp:WideBackgroundImage>{2}</wp:WideBackgroundImage>" +
                "      <wp:Title>{7}</wp:Title>" +
                "      <wp:BackTitle>{7}</wp:BackTitle>" +
                "      <wp:BackContent>{3}</wp:BackContent>" +
                "      <wp:WideBackContent>{3}</wp:WideBackContent>" +
                "    </wp:Tile>" +
                "</wp:Notification>";

            // Blank covers the empty string GetBackContent returns when no entry is connected, so
            // zero connections make hasTileContent false.
            bool hasTileContent = !String.IsNullOrWhiteSpace(backContent);

            XDocument doc = XDocument.Parse(XmlTile);

            // Id
            SetTileItemProperty(ref doc, "Tile", "Id", "/Pages/MainPage.xaml");

            SetTileItemValue(ref doc, "SmallBackgroundImage", "/Images/Tiles/Accessories2_icon_159.png", null);
            SetTileItemValue(ref doc, "BackgroundImage", "/Images/Tiles/Accessories2_icon_336.png", null);
            SetTileItemValue(ref doc, "WideBackgroundImage", "/Images/Tiles/Accessories2_icon_691_336.png", null);

            //Hide back title and back content if there are no connected accessories
            if (IsApolloVersion())
            {
                SetTileItemValue(ref doc, "Title", AppResources.NLNokiaDeviceHubAccessoriesTileText, null);
                // With no back content, Action is set to "Clear". A null actionProp makes
                // XElement.SetAttributeValue remove the attribute instead, so it is absent on the
                // front items.
                SetTileItemValue(ref doc, "BackTitle", AppResources.NLNokiaDeviceHubAccessoriesTileText, (hasTileContent) ? null : "Clear");
            }
            else
            {
                SetTileItemValue(ref doc, "Title", AppResources.NLNokiaDeviceHubTileText, null);
                SetTileItemValue(ref doc, "BackTitle", AppResources.NLNokiaDeviceHubTileText, (hasTileContent) ? null : "Clear");
            }
            SetTileItemValue(ref doc, "BackContent", backContent, (hasTileContent == true) ? null : "Clear");
            SetTileItemValue(ref doc, "WideBackContent", backContent, (hasTileContent == true) ? null : "Clear");

            // serialize document
            Utf8StringWriter textWriter = new Utf8StringWriter();
            // Save writes the writer's Encoding into the XML declaration. Utf8StringWriter reports
            // UTF-8, and the Replace that follows trims the declaration back to the bare form used
            // in the template.
            doc.Save(textWriter);
            var returnValue = textWriter.ToString();
            returnValue = returnValue.Replace("<?xml version=\"1.0\" encoding=\"utf-8\"?>", "<?xml version=\"1.0\"?>");
            return returnValue;
        }

        /// <summary>
        /// Finds the first element with the given local name in the WPNotification namespace, then
        /// sets its text and its Action attribute. A value starting with '@' gets U+FEFF put in
        /// front of it. If no element matches, First throws; a null value makes SetValue throw. In
        /// both cases the empty catch leaves the document as it was.
        /// </summary>
        private void SetTileItemValue(ref XDocument doc, string tileItem, string tileItemvalue, string actionProp)
        {
            try
            {
                String searchString = "{WPNotification}" + tileItem;
                if (tileItemvalue != null)
                    if (tileItemvalue.StartsWith("@"))
                        tileItemvalue = Convert.ToChar(0xFEFF) + tileItemvalue;
                var queryItems = doc.Descendants(searchString);
                if (queryItems == null)
                    return;
                var queryItem1 = queryItems.First();
                if (queryItem1 == null)
                    return;
                queryItem1.SetValue(tileItemvalue);
                queryItem1.SetAttributeValue("Action", actionProp);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Same lookup as SetTileItemValue, but it sets an attribute instead of text. A null
        /// propvalue throws at StartsWith, and the catch leaves the attribute unchanged.
        /// </summary>
        private void SetTileItemProperty(ref XDocument doc, string tileItem, string propname, string propvalue)
        {
            try
            {
                String searchString = "{WPNotification}" + tileItem;
                if (propvalue.StartsWith("@"))
                    propvalue = Convert.ToChar(0xFEFF) + propvalue;
                var queryItems = doc.Descendants(searchString);
                if (queryItems == null)
                    return;
                var queryItem1 = queryItems.First();
                if (queryItem1 == null)
                    return;

                queryItem1.SetAttributeValue(propname, propvalue);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Example: entries with IsConnected true, false, true give a count of 2, and the
        /// multi-device text is formatted with "2". A single connected entry formats its DeviceName
        /// instead, and none leaves String.Empty.
        /// </summary>
        private string GetBackContent(TileProps[] tileProps)
        {
            int connectedCount = tileProps.Where(d => d.IsConnected == true).Count();
            String content = String.Empty;
            if (connectedCount == 1)
            {
                var connectedDevice = tileProps.Where(d => d.IsConnected == true).First();
                var deviceName = connectedDevice.DeviceName;
                content = String.Format(AppResources.NLNokiaDeviceHubConnectedStatusTileText, deviceName);
            }
            else if (connectedCount > 1)
                content = String.Format(AppResources.NLNokiaDeviceHubDevicesConnectedTileText, connectedCount.ToString());

            return content;
        }

        private bool IsApolloVersion()
        {
            string s = Environment.OSVersion.Version.ToString();

            if (s.StartsWith("8.0"))
                return true;
            else
                return false;

        }
    }

    /// <summary>
    /// Plain field bag filled by callers. IsConnected drives the back content here, while
    /// AccessoryTile reads IsDeviceConnected only for devices whose DeviceType is empty or
    /// "UnknownDevice".
    /// </summary>
    public class TileProps
    {
        public int BatteryLevel;
        public int TalkTime;
        public int PlayBackTime;
        public string DeviceType;

        public string BtAddress;
        public bool IsConnected;
        public bool IsDeviceConnected;
        public string DeviceName;
        public string TileUrl;
        public int IsCharging;
        public DeviceColor ProductColor;
        public string Guid;
        public string Nickname;
        public String Type;
    }
}
